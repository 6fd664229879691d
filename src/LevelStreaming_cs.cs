/*
 * Cycles through a fixed set of headline entries with the mouse, left click stepping back and
 * right click forward, wrapping at both ends. Each change shows only the selected entry's object.
 * It also hides the root objects of the selected entry's loaded scene and re-shows those of every
 * other entry. It then paints each active object tagged "Main_level" with the selected entry's
 * material. Public load methods let UI buttons open the scene named by the current entry or by a
 * given one.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class LevelStreaming_cs : MonoBehaviour
{
    /// <summary>
    /// One selectable entry; every field may be left empty, and each place that reads a field skips
    /// it when it is empty.
    /// </summary>
    [Serializable]
    public class HeadlineEntry
    {
        [Tooltip("GameObject da mostrare al clic per questa headline")]
        [SerializeField] internal GameObject gameObject;
        [Tooltip("Materiale da assegnare ai GameObjects con tag 'Main_level'")]
        [SerializeField] internal Material material;
        [Tooltip("Nome scena (si compila automaticamente da sceneAsset)")]
        [SerializeField] internal string sceneName;
    }

    [SerializeField] private HeadlineEntry[] headlines = new HeadlineEntry[3];
    
    /// <summary>
    /// Index into headlines of the selected entry; the step methods keep it between 0 and Length -
    /// 1.
    /// </summary>
    private int currentIndex = 0;

    void Start()
    {
        // Applies the starting selection, entry 0, before the first click.
        UpdateActiveHeadline();
    }

    void Update()
    {
        Mouse currentMouse = Mouse.current;
        if (currentMouse == null)
        {
            return;
        }

        if (currentMouse.leftButton.wasPressedThisFrame)
        {
            GoBackward();
            // Returning here means a frame with both buttons pressed steps back only.
            return;
        }

        if (currentMouse.rightButton.wasPressedThisFrame)
        {
            GoForward();
        }
    }

    void GoForward()
    {
        if (headlines == null || headlines.Length == 0) return;
        // Wraps forward: with three entries, index 2 becomes (2 + 1) % 3 = 0.
        currentIndex = (currentIndex + 1) % headlines.Length;
        UpdateActiveHeadline();
        // The change is reported only when a SimpleGameManager instance exists; the switch itself
        // happens either way.
        if (SimpleGameManager.Instance != null)
        {
            SimpleGameManager.Instance.AddMaskChange();
        }
    }

    void GoBackward()
    {
        if (headlines == null || headlines.Length == 0) return;
        // Adding Length before the modulo keeps the result non-negative: with three entries, index
        // 0 becomes (0 - 1 + 3) % 3 = 2, whereas C# would give -1 for -1 % 3.
        currentIndex = (currentIndex - 1 + headlines.Length) % headlines.Length;
        UpdateActiveHeadline();
        if (SimpleGameManager.Instance != null)
        {
            SimpleGameManager.Instance.AddMaskChange();
        }
    }

    void UpdateActiveHeadline()
    {
        for (int i = 0; i < headlines.Length; i++)
        {
            bool isActive = (i == currentIndex);
            
            // Disabilita tutti i GameObjects di headline
            if (headlines[i].gameObject != null)
            {
                headlines[i].gameObject.SetActive(isActive);
            }

            // Headline 0 e 1 disabilitano la propria scena; headline 2 la riabilita
            SetSceneRootsActive(i, !isActive);
        }

        // Assegna il materiale solo all'headline attiva a tutti i GameObjects con tag "Main_level"
        // (dopo il ciclo, quando le scene delle altre headline sono di nuovo attive)
        if (currentIndex < headlines.Length && headlines[currentIndex].material != null)
        {
            ApplyMaterialToTaggedObjects(headlines[currentIndex].material);
        }
    }

    void ApplyMaterialToTaggedObjects(Material material)
    {
        GameObject[] taggedObjects = GameObject.FindGameObjectsWithTag("Main_level");
        foreach (GameObject obj in taggedObjects)
        {
            Renderer renderer = obj.GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.material = material;
            }
        }
    }

    void SetSceneRootsActive(int headlineIndex, bool active)
    {
        string sceneName = GetSceneName(headlineIndex);
        if (string.IsNullOrEmpty(sceneName)) return;
        Scene scene = SceneManager.GetSceneByName(sceneName);
        // A name with no loaded scene behind it leaves nothing to change.
        if (!scene.isLoaded) return;
        foreach (GameObject root in scene.GetRootGameObjects())
        {
            root.SetActive(active);
        }
    }

    /// <summary>Carica la scena corrispondente all'headline corrente. Assegnato al click del Button_LoadScene.</summary>
    public void LoadCurrentHeadlineScene()
    {
        LoadHeadlineScene(currentIndex);
    }

    /// <summary>Carica la scena dell'headline specificata. Utile per attaccare pulsanti diversi a indici diversi.</summary>
    public void LoadHeadlineScene(int headlineIndex)
    {
        if (headlines == null || headlineIndex >= headlines.Length) return;
        string sceneName = GetSceneName(headlineIndex);
        if (!string.IsNullOrEmpty(sceneName))
        {
            SceneManager.LoadScene(sceneName);
        }
    }

    string GetSceneName(int headlineIndex)
    {
        if (headlines == null || headlineIndex >= headlines.Length) return null;
        return headlines[headlineIndex].sceneName;
    }
}
