/*
 * Locks the LevelStreaming_cs component on abilityObject at start and unlocks it when
 * triggeringObject enters this trigger, also hiding rgbMesh and playing the pickup sound.
 */
using UnityEngine;

public class RGB_Ability : MonoBehaviour
{
    [Header("Ability Settings")]
    [Tooltip("Il GameObject contenente lo script da attivare")]
    [SerializeField] private GameObject abilityObject;
    [Header("FixObtaining")]
    [Tooltip("RGB_mesh da attivare/disattivare per dare l'effetto di ottenimento")]
    [SerializeField] private GameObject rgbMesh;
    [Tooltip("Il GameObject che deve entrare nel trigger per attivare l'abilità (es. il Player)")]
    [SerializeField] private GameObject triggeringObject;

    [Header("Audio")]
    [SerializeField] AudioClip abilitySound;
    [SerializeField] AudioSource audioSource;
	
	void Start()
	{
        if (abilityObject != null)
            {   
                // Disabling the component stops its Update, so mouse clicks no longer switch
                // headlines until the unlock.
                abilityObject.GetComponent<LevelStreaming_cs>().enabled = false;
            }
	}

    private void OnTriggerEnter(Collider other)
    {
        if (triggeringObject == null)
        {
            return;
        }

        // Matches only when the entering collider sits on that exact object.
        if (other.gameObject == triggeringObject)
        {
            if (abilityObject != null)
            {   
                abilityObject.GetComponent<LevelStreaming_cs>().enabled = true;
            }

            if (rgbMesh != null)
            {
                rgbMesh.SetActive(false);
                // The sound plays only when rgbMesh is set, as it is nested in that check.
                audioSource.PlayOneShot(abilitySound);
            }
        }
    }
}
