using UnityEngine;

/// <summary>
/// Sends whatever the player touches to SimpleGameManager based on its tag. The checks run in order
/// and stop at the first tag that matches.
/// </summary>
public class ColliderInteractionManager : MonoBehaviour
{
    [Tooltip("L'oggetto attualmente (o ultimamente) toccato dal player")]
    [SerializeField] private GameObject CurrentTouchedObject;

    // Se hai un CharacterController, questo capta le collisioni fisiche dirette
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        ProcessInteraction(hit.gameObject);
    }

    // Fallback se il player avesse degli Oggetti Trigger vicino per rilevare la vicinanza
    private void OnTriggerEnter(Collider other)
    {
        ProcessInteraction(other.gameObject);
    }

    private void ProcessInteraction(GameObject obj)
    {
        if (obj == null) return;

        // Memorizza l'ultimo oggetto con cui si è interagito
        CurrentTouchedObject = obj;

        if (SimpleGameManager.Instance == null)
        {
            Debug.LogWarning("ColliderInteractionManager: SimpleGameManager.Instance è null!");
            return;
        }

        // 1. Gestione Morte e Respawn
        if (obj.CompareTag("Deadly"))
        {
            SimpleGameManager.Instance.AddDeath();
            return;
        }

        // 2. Gestione Fine Livello
        if (obj.CompareTag("LevelComplete"))
        {
            SimpleGameManager.Instance.NextLevel();
            return;
        }

        // 3. Gestione del Conteggio Lettere
        if (obj.CompareTag("Lettera"))
        {
            SimpleGameManager.Instance.AddLetterProgress();
            
            // 4. Cancella l'oggetto Lettera dalla mappa
            Destroy(obj); 
            return;
        }

        // 5. Gestione contatto diretto con PiattaformeMobili (es. per chi salta SOPRA)
        if (obj.CompareTag("MovingPlatform"))
        {
            Debug.Log("[ColliderInteractionManager] Interacting with MovingPlatform: " + obj.name);
        }
    }
}
