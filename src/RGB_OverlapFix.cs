/*
 * Counts a death on SimpleGameManager, if one exists, each time a collider tagged "Player" enters
 * this trigger.
 */
using UnityEngine;

public class RGB_OverlapFix : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && SimpleGameManager.Instance != null)
        {
            SimpleGameManager.Instance.AddDeath();
        }
    }
}
