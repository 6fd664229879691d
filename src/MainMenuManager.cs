/*
 * Runs the main menu. After a finished run, it animates a completion popup that counts up time,
 * deaths and mask changes from SimpleGameManager, then clears the GameJustCompleted flag. It also
 * submits a typed name with the final time to LeaderboardManager, switches between the credits and
 * leaderboard panels, and rebuilds the leaderboard list whenever OnDataReceived fires. The
 * subscription made in Start is removed in OnDestroy, so a destroyed menu is not called back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class MainMenuManager : MonoBehaviour
{
    [Header("Completion Popup UI")]
    [SerializeField] private GameObject completionPopup;
    [SerializeField] private TextMeshProUGUI statsText;
    [SerializeField] private TMP_InputField nameInputField;
    [SerializeField] private GameObject creditsImage;
    [SerializeField] private GameObject scrollviewLeaderboard;

    [Header("Leaderboard Population")]
    [SerializeField] private Transform leaderboardContent;
    [SerializeField] private GameObject leaderboardEntryPrefab;

    void Start()
    {
        // Se abbiamo appena finito la partita, prepara la UI e avvia l'animazione di conteggio
        if (SimpleGameManager.Instance != null && SimpleGameManager.Instance.GameJustCompleted)
        {
            StartCoroutine(AnimateStatsSequence());
        }

        // Setup input field listener
        if (nameInputField != null)
        {
            // onEndEdit also fires when the field loses focus. Checking for Return or KeypadEnter
            // pressed this frame makes only an Enter key submit.
            nameInputField.onEndEdit.AddListener((val) => { 
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) { 
                    SubmitToDatabase(); 
                } 
            });
        }

        // Setup leaderboard listener
        if (LeaderboardManager.Instance != null)
        {
            // Subscribed only if LeaderboardManager exists at Start; every later fetch result then
            // reaches PopulateLeaderboard through this handler.
            LeaderboardManager.Instance.OnDataReceived += PopulateLeaderboard;
        }
    }

    void OnDestroy()
    {
        if (LeaderboardManager.Instance != null)
        {
            LeaderboardManager.Instance.OnDataReceived -= PopulateLeaderboard;
        }
    }

    private IEnumerator AnimateStatsSequence()
    {
        if (completionPopup == null || statsText == null) yield break;
        
        SimpleGameManager gm = SimpleGameManager.Instance;
        completionPopup.SetActive(true);
        // Each of the three counters takes 1.2 s of scaled time, and they play one after another,
        // 3.6 s in all.
        float animDuration = 1.2f;
        float elapsed = 0f;
        
        float currentTime = 0f;
        int currentDeaths = 0;
        int displayMasks = 0; 

        // 1. Animazione Timer
        while (elapsed < animDuration)
        {
            elapsed += Time.deltaTime;
            // Lerp clamps its fraction, so the frame that overshoots 1.2 s still shows exactly
            // FinalTime.
            currentTime = Mathf.Lerp(0, gm.FinalTime, elapsed / animDuration);
            UpdateStatsText(currentTime, 0, 0);
            yield return null;
        }
        currentTime = gm.FinalTime;

        // 2. Animazione Deaths
        elapsed = 0f;
        while (elapsed < animDuration)
        {
            elapsed += Time.deltaTime;
            // Counts are rounded to whole numbers. With 7 final deaths, the halfway point (0.6 s)
            // shows Mathf.RoundToInt(3.5) = 4.
            currentDeaths = Mathf.RoundToInt(Mathf.Lerp(0, gm.FinalDeaths, elapsed / animDuration));
            UpdateStatsText(currentTime, currentDeaths, 0);
            yield return null;
        }
        currentDeaths = gm.FinalDeaths;

        // 3. Animazione Masks
        elapsed = 0f;
        while (elapsed < animDuration)
        {
            elapsed += Time.deltaTime;
            displayMasks = Mathf.RoundToInt(Mathf.Lerp(0, gm.FinalMasks, elapsed / animDuration));
            UpdateStatsText(currentTime, currentDeaths, displayMasks);
            yield return null;
        }
        displayMasks = gm.FinalMasks;
        
        UpdateStatsText(currentTime, currentDeaths, displayMasks);

        // Resetta il flag per non rifarlo se torna nel main menu la prossima volta
        gm.GameJustCompleted = false; 
    }

    private void UpdateStatsText(float time, int deaths, int masks)
    {
        // Gives minutes and whole seconds with the fraction dropped: 125.7 s gives 2 and 5, shown
        // as 02:05.
        int m = Mathf.FloorToInt(time / 60.0f);
        int s = Mathf.FloorToInt(time % 60.0f);
        
        statsText.text = "You completed the game\n\n" +
                         $"Total Time: {m:00}:{s:00}\n\n" +
                         $"Deaths: {deaths}\n\n" +
                         $"Masks changed: {masks}";
    }

    // Collega questa funzione al bottone PLAY del main menu (e alla scritta COMPLETE)
    public void StartGame()
    {
        if (SimpleGameManager.Instance != null)
        {
            SimpleGameManager.Instance.NewGame();
        }
    }

    // Collega questo alla X del popup
    public void ClosePopup()
    {
        StopAllCoroutines(); // Interrompe l'animazione se premuto a metà
        // Stopped early, the animation never resets the flag, so it is reset here.
        if (SimpleGameManager.Instance != null) SimpleGameManager.Instance.GameJustCompleted = false;
        if (completionPopup != null) 
        {
            completionPopup.SetActive(false);
        }
    }
    
    // Collega alla prima scritta "COMPLETE"
    public void ShowInputField()
    {
        if (nameInputField != null)
        {
            nameInputField.gameObject.SetActive(true);
            nameInputField.text = "";
            // Clears any previous name and gives the field focus so typing can start at once.
            nameInputField.ActivateInputField(); // apre la tastiera alla pressione
        }
    }

    public void SubmitToDatabase()
    {
        // Blank or whitespace-only names are rejected, and the field stays open.
        if (nameInputField == null || string.IsNullOrWhiteSpace(nameInputField.text)) return;

        if (LeaderboardManager.Instance != null && SimpleGameManager.Instance != null)
        {
            // Only the final time is sent; deaths and masks are not part of the score.
            LeaderboardManager.Instance.SubmitScore(nameInputField.text, SimpleGameManager.Instance.FinalTime);
            Debug.Log($"[MainMenuManager] POST inviato: {nameInputField.text} - {SimpleGameManager.Instance.FinalTime}");
        }

        // The field is hidden even when either manager is missing and nothing was sent.
        nameInputField.gameObject.SetActive(false); // aggiorna interfaccia nascondendo la tastiera
    }

    // Collega al bottone CREDITS
    public void ShowCredits()
    {
        scrollviewLeaderboard.SetActive(false);
        creditsImage.SetActive(true);        
    }

    // Collega al bottone LEADERBOARD
    public void ShowLeaderboard()
    {      
        // The list itself is not built here; PopulateLeaderboard rebuilds it when OnDataReceived
        // fires.
        LeaderboardManager.Instance.FetchLeaderboard();
        if (creditsImage != null)
        {
            creditsImage.SetActive(false);
        }
        if (scrollviewLeaderboard != null)
        {
            scrollviewLeaderboard.SetActive(true);
        }
    }
    
    private void PopulateLeaderboard(List<LeaderboardManager.LeaderboardEntry> entries)
    {
        Debug.Log($"[MainMenuManager] PopulateLeaderboard called with {entries.Count} entries.");
        if (leaderboardContent == null || leaderboardEntryPrefab == null)
        {
            Debug.LogError("[MainMenuManager] Missing references for Leaderboard UI!");
            return;
        }

        // Pulisce vecchi elementi
        foreach (Transform child in leaderboardContent)
        {
            // Existing rows are destroyed before new ones are added, so repeated fetches do not
            // pile up duplicates.
            Destroy(child.gameObject);
        }

        // Mostra dal primo in poi
        foreach (var entry in entries)
        {
            // Rows are instantiated under leaderboardContent in the order received, with no
            // sorting here.
            GameObject go = Instantiate(leaderboardEntryPrefab, leaderboardContent);
            
            // Inizializzazione sicura delle sottostanze UI (Cerca anche inattivi!)
            TextMeshProUGUI[] allTexts = go.GetComponentsInChildren<TextMeshProUGUI>(true);
            TextMeshProUGUI nameText = null;
            TextMeshProUGUI timeText = null;

            foreach(var tmp in allTexts)
            {
                // Text fields are matched by the child names LeaderboardName and LeaderboardTime.
                // If either is absent, the first and second TextMeshProUGUI in hierarchy order are
                // used instead.
                if (tmp.gameObject.name == "LeaderboardName") nameText = tmp;
                if (tmp.gameObject.name == "LeaderboardTime") timeText = tmp;
            }

            // Fallback generico
            if (nameText == null && allTexts.Length >= 1) nameText = allTexts[0];
            if (timeText == null && allTexts.Length >= 2) timeText = allTexts[1];

            if (nameText != null) nameText.text = entry.name;

            if (timeText != null)
            {
                // Uses the same mm:ss format as the stats popup, so 61.9 s shows as 01:01.
                int m = Mathf.FloorToInt(entry.time_seconds / 60.0f);
                int s = Mathf.FloorToInt(entry.time_seconds % 60.0f);
                timeText.text = $"{m:00}:{s:00}";
            }
        }
    }
}
