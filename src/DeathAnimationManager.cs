/*
 * Plays a death sequence as one coroutine. It freezes the game with timeScale 0, keeps the mask
 * and outline over the player on screen, disables the player's movement and colliders, flashes its
 * renderers, then slides it with smoothstep to the spawn point while a hand cursor follows. At the
 * end it restores everything and runs the caller's callback. A single static Instance is kept, and
 * Start fills missing mask references from a MaskFollowCursor component.
 */
using System.Collections;
using UnityEngine;

public class DeathAnimationManager : MonoBehaviour
{
    public static DeathAnimationManager Instance;

    [Header("Sequence Settings")]
    [Tooltip("Quanto tempo il gioco rimane fermo prima di iniziare l'animazione")]
    public float StopTimeDuration = 1.0f;
    [Tooltip("Durata dello spostamento dal punto di morte allo spawn")]
    public float MoveDuration = 1.0f;
    [Tooltip("Numero di lampeggi del player")]
    public int FlashCount = 3;
    [Tooltip("Durata di un ciclo completo di lampeggio (On+Off)")]
    public float FlashDuration = 0.2f;

    [Header("UI References")]
    [Tooltip("Il GameObject della Maschera sul Canvas (deve seguire il player)")]
    public GameObject MaskObject;
    [Tooltip("Il Gameobject del contorno/outline della maschera")]
    public GameObject MaskOutline;
    [Tooltip("Lo script che fa seguire la maschera al mouse (sarà disabilitato temporaneamente)")]
    public MaskFollowCursor maskFollowCursorScript;
    [Tooltip("L'immagine del cursore (mano) che deve apparire e trascinare il player")]
    public RectTransform HandCursor;

    void Awake()
    {
        // The first instance becomes Instance; any later one destroys its whole GameObject.
        if (Instance == null) Instance = this;
        else Destroy(gameObject);

        // The hand stays hidden until the drag step.
        if (HandCursor != null) HandCursor.gameObject.SetActive(false);
    }

    void Start()
    {
        if (maskFollowCursorScript == null && MaskObject != null)
        {
            // The follow script is looked up on MaskObject first, then anywhere in the scene. The
            // outline is then taken from that script when it is not assigned.
            maskFollowCursorScript = MaskObject.GetComponent<MaskFollowCursor>();
            if (maskFollowCursorScript == null)
                maskFollowCursorScript = FindObjectOfType<MaskFollowCursor>();
        }

        if (MaskOutline == null && maskFollowCursorScript != null)
        {
            MaskOutline = maskFollowCursorScript.MaskOutlineObj;
        }
    }

    public void PlayDeathSequence(GameObject player, Transform spawnPoint, System.Action onComplete)
    {
        StartCoroutine(DeathSequenceRoutine(player, spawnPoint, onComplete));
    }

    private IEnumerator DeathSequenceRoutine(GameObject player, Transform spawnPoint, System.Action onComplete)
    {
        // 1. Freeze Game
        Time.timeScale = 0f;
        // Read once for the whole sequence; if there is no main camera, the mask and hand are
        // never moved.
        Camera mainCam = Camera.main;

        // Disable mask/reticle smoothly logic
        if (maskFollowCursorScript != null) maskFollowCursorScript.enabled = false;

        // Mostra la maschera sopra il player
        if (MaskObject != null) MaskObject.SetActive(true);
        if (MaskOutline != null) MaskOutline.SetActive(true);
        UpdateMaskPosition(player, mainCam);
        
        // Disable Player Colliders, Movements and Hide Model
        CharacterController cc = player.GetComponent<CharacterController>();
        SimpleCubeMovement movement = player.GetComponent<SimpleCubeMovement>();
        Collider col = player.GetComponent<Collider>();
        Renderer[] renderers = player.GetComponentsInChildren<Renderer>();

        // Movement, CharacterController and collider stay switched off until the end of the
        // sequence, where they come back in reverse order.
        if (movement != null) movement.enabled = false;
        if (cc != null) cc.enabled = false;
        if (col != null) col.enabled = false;

        // 2. True Delay - Il gioco è fermo
        float waitElapsed = 0f;
        // Time.deltaTime is zero while timeScale is 0, so unscaledDeltaTime drives this and every
        // later loop. The mask is repositioned every frame of the sequence so it keeps tracking
        // the player.
        while (waitElapsed < StopTimeDuration)
        {
            UpdateMaskPosition(player, mainCam);
            waitElapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        // 3. Flash / Lampeggi - Il player lampeggia 
        for (int i = 0; i < FlashCount; i++)
        {
            ToggleRenderers(renderers, false);
            float flashTimer = 0f;
            // Each flash cycle is half hidden and half visible. With FlashCount 3 and
            // FlashDuration 0.2, that gives three 0.1 s off phases and three 0.1 s on phases, 0.6
            // s in all.
            while (flashTimer < FlashDuration * 0.5f)
            {
                UpdateMaskPosition(player, mainCam);
                flashTimer += Time.unscaledDeltaTime;
                yield return null;
            }

            ToggleRenderers(renderers, true);
            flashTimer = 0f;
            while (flashTimer < FlashDuration * 0.5f)
            {
                UpdateMaskPosition(player, mainCam);
                flashTimer += Time.unscaledDeltaTime;
                yield return null;
            }
        }
        ToggleRenderers(renderers, true); // Forza player visibile

        // 4. Trascinamento Sprite UI
        if (HandCursor != null)
        {
            HandCursor.gameObject.SetActive(true);
        }

        Vector3 startPos = player.transform.position;
        Vector3 targetPos = spawnPoint.position;

        float moveElapsed = 0f;
        while (moveElapsed < MoveDuration)
        {
            // Smoothstep eases in and out: a linear t of 0.25 becomes 0.0625 × 2.5 = 0.15625,
            // while 0.5 stays 0.5.
            float t = moveElapsed / MoveDuration;
            // Smooth step
            t = t * t * (3f - 2f * t);

            Vector3 currentMovePos = Vector3.Lerp(startPos, targetPos, t);
            player.transform.position = currentMovePos;

            // Spostata la Mano in Sincrono
            if (HandCursor != null && mainCam != null)
            {
                // The hand is placed at the screen point of the player's new world position, so it
                // appears to drag the player.
                Vector3 handScreenPos = mainCam.WorldToScreenPoint(currentMovePos);
                HandCursor.position = handScreenPos;
            }

            UpdateMaskPosition(player, mainCam);
            moveElapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        // The loop ends before t reaches 1, so the player is snapped to the exact target. With
        // MoveDuration 0 the loop is skipped and this is the only move.
        player.transform.position = targetPos;
        UpdateMaskPosition(player, mainCam);

        // 5. Fine della sequenza
        if (HandCursor != null)
        {
            HandCursor.gameObject.SetActive(false);
        }
        if (maskFollowCursorScript != null) maskFollowCursorScript.enabled = true;

        if (col != null) col.enabled = true;
        if (cc != null) cc.enabled = true;
        if (movement != null) movement.enabled = true;

        // Time scale is set to 1 whatever it was before the sequence. onComplete runs only after
        // every component has been restored.
        Time.timeScale = 1f;

        onComplete?.Invoke();
    }

    private void UpdateMaskPosition(GameObject target, Camera cam)
    {
        if (target != null && cam != null)
        {
            // Screen pixel coordinates are written straight into the mask and outline transforms.
            Vector3 screenPos = cam.WorldToScreenPoint(target.transform.position);

            if (MaskObject != null)
            {
                MaskObject.transform.position = screenPos;
            }

            if (MaskOutline != null)
            {
                MaskOutline.transform.position = screenPos;
            }
        }
    }

    private void ToggleRenderers(Renderer[] renderers, bool state)
    {
        if (renderers == null) return;
        foreach (var rend in renderers)
        {
            rend.enabled = state;
        }
    }
}
