/*
 * Spawns a drop prefab at SpawnPoint on a fixed interval, passes it the TargetPoint position and
 * speed through SimpleDrop.Initialize, and parents it under this object. Spawning pauses while any
 * of the three references is unassigned.
 */
using UnityEngine;

public class ContaGocce : MonoBehaviour
{
    [Header("Settings")]
    [Tooltip("Intervallo di spawn in secondi")]
    [SerializeField] private float SpawnInterval = 2f;
    [Tooltip("Il prefab della goccia (deve avere lo script SimpleDrop)")]
    [SerializeField] private GameObject DropPrefab;
    [Tooltip("Punto di partenza (Start)")]
    [SerializeField] private Transform SpawnPoint;
    [Tooltip("Punto di arrivo (End)")]
    [SerializeField] private Transform TargetPoint;
    [Tooltip("Velocità della goccia")]
    [SerializeField] private float DropSpeed = 5f;

    private float _timer;

    private void Update()
    {
        if (DropPrefab == null || SpawnPoint == null || TargetPoint == null) return;

        // The timer is reset to zero rather than reduced by SpawnInterval, so overshoot is
        // dropped. With a 2 s interval and 0.03 s frames, a drop spawns on the frame that reaches
        // 2.01 s, and the next count restarts from zero.
        _timer += Time.deltaTime;
        if (_timer >= SpawnInterval)
        {
            SpawnDrop();
            _timer = 0f;
        }
    }

    private void SpawnDrop()
    {
        GameObject dropObj = Instantiate(DropPrefab, SpawnPoint.position, Quaternion.identity);
        SimpleDrop dropScript = dropObj.GetComponent<SimpleDrop>();
        
        if (dropScript != null)
        {
            dropScript.Initialize(TargetPoint.position, DropSpeed);
        }
        else
        {
            Debug.LogWarning("Il prefab Drop non ha lo script SimpleDrop!");
        }
        dropObj.transform.SetParent(this.transform); // Rende le gocce figlie di ContaGocce
    }
}
