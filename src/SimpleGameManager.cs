using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton kept across scene loads: counts the play time, deaths, letters and mask changes, and
/// moves from level to level and back to the main menu. Any extra instance destroys its own
/// GameObject.
/// </summary>
public class SimpleGameManager : MonoBehaviour
{
    public static SimpleGameManager Instance;

    [Header("Final Stats")]
    public bool GameJustCompleted;
    public float FinalTime;
    public int FinalDeaths;
    public int FinalMasks;

    private float _playTime;
    private int _deaths;
    private int _letters;
    private int _masks;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else Destroy(gameObject);
    }

    void Update()
    {
        // Only a level counts, in scaled time, so the clock stands still while the death sequence
        // freezes the game.
        if (SceneManager.GetActiveScene().buildIndex > 0) _playTime += Time.deltaTime;
    }

    public void AddDeath()
    {
        _deaths++;
        GameObject player = GameObject.FindWithTag("Player");
        GameObject spawnPoint = GameObject.FindWithTag("Respawn");
        if (player != null && spawnPoint != null && DeathAnimationManager.Instance != null)
        {
            DeathAnimationManager.Instance.PlayDeathSequence(player, spawnPoint.transform, null);
        }
    }

    public void AddLetterProgress()
    {
        _letters++;
        Debug.Log("[SimpleGameManager] Lettere raccolte: " + _letters);
    }

    public void AddMaskChange()
    {
        _masks++;
    }

    public void NextLevel()
    {
        int next = SceneManager.GetActiveScene().buildIndex + 1;
        if (next < SceneManager.sceneCountInBuildSettings)
        {
            SceneManager.LoadScene(next);
            return;
        }

        // Dopo l'ultimo livello: salva le statistiche e torna al menu
        FinalTime = _playTime;
        FinalDeaths = _deaths;
        FinalMasks = _masks;
        GameJustCompleted = true;
        SceneManager.LoadScene(0);
    }

    public void NewGame()
    {
        _playTime = 0f;
        _deaths = 0;
        _letters = 0;
        _masks = 0;
        SceneManager.LoadScene(1);
    }
}
