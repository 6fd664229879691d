/*
 * Keeps a canvas image and its outline under the mouse pointer each frame and rescales both with
 * keys: E multiplies their scale by ScaleMultiplier, Q halves it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MaskFollowCursor : MonoBehaviour
{
    [Tooltip("L'immagine del Canvas da muovere")]
    [SerializeField] private GameObject MaskImage;
    [SerializeField] GameObject MaskOutline;
    /// <summary>
    /// Read-only access to the outline object for other scripts.
    /// </summary>
    public GameObject MaskOutlineObj => MaskOutline;
    [Tooltip("La velocità di cambio scala (moltiplicatore)")]
    [SerializeField] private float ScaleMultiplier = 2f;

    void Update()
    {
        FollowCursor();
        HandleScaling();
    }

    void FollowCursor()
    {
        if (MaskImage == null) return;

        // Muoviamo il GameObject usando la posizione del mouse in pixel
        MaskImage.transform.position = Input.mousePosition;
        MaskOutline.transform.position = Input.mousePosition;
    }

    void HandleScaling()
    {
        if (MaskImage == null) return;

        // Tasto 'E': Aumenta scala (x2)
        if (Input.GetKeyDown(KeyCode.E))
        {
            // With the default multiplier of 2, a scale of 1 becomes 2, then 4.
            MaskImage.transform.localScale *= ScaleMultiplier;
            MaskOutline.transform.localScale *= ScaleMultiplier;
        }

        // Tasto 'Q': Diminuisce scala (:2)
        if (Input.GetKeyDown(KeyCode.Q))
        {
            // Halving is fixed at 0.5 whatever ScaleMultiplier is, and the outline is set to the
            // image's new scale, so the two match again after a Q press.
            Vector3 nextScale = MaskImage.transform.localScale * 0.5f;
            
            // Protezione per evitare che diventi troppo piccola o negativa
            if (nextScale.x > 0.0001f && nextScale.y > 0.0001f)
            {
                MaskImage.transform.localScale = nextScale;
                MaskOutline.transform.localScale = nextScale;
            }
        }
    }
}
