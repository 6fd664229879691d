/*
 * Moves its object back and forth between two marker transforms at a constant speed, pausing at
 * each end. Start snaps the object onto the start marker, making one at the current position if
 * none is set. Without a finish marker it only logs a warning and stays put. Gizmos draw the route
 * in the editor.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    [Header("Points")]
    [Tooltip("Punto di partenza (GameObject di riferimento)")]
    [SerializeField] private Transform StartPos;
    [Tooltip("Punto di arrivo (GameObject di riferimento)")]
    [SerializeField] private Transform FinishPos;

    [Header("Settings")]
    [Tooltip("Velocità di movimento")]
    [SerializeField] private float Speed = 3f;
    [Tooltip("Tempo di attesa ai capi (secondi)")]
    [SerializeField] private float WaitTime = 0.5f;

    /// <summary>
    /// World position copied when a leg begins, so moving a marker mid-leg only takes effect from
    /// the next leg.
    /// </summary>
    private Vector3 _currentTarget;
    private bool _isMovingToFinish = true;
    /// <summary>
    /// Seconds left in the pause at an end; while positive, Update moves nothing.
    /// </summary>
    private float _waitCounter;

    void Start()
    {
        if (StartPos == null)
        {
            // Creiamo un transform temporaneo se non assegnato, solo per sicurezza
            GameObject go = new GameObject(name + "_StartPos");
            go.transform.position = transform.position;
            StartPos = go.transform;
        }

        if (FinishPos == null)
        {
            Debug.LogWarning("[MovingPlatform] FinishPos non assegnata su " + name + "!");
            _currentTarget = transform.position;
            return;
        }

        // Partiamo esattamente dalla StartPos
        transform.position = StartPos.position;
        _currentTarget = FinishPos.position;
    }

    void Update()
    {
        if (FinishPos == null || StartPos == null) return;

        // Gestione attesa
        if (_waitCounter > 0)
        {
            _waitCounter -= Time.deltaTime;
            return;
        }

        // Movimento
        float step = Speed * Time.deltaTime;
        // MoveTowards never passes the target, so the last step lands on it exactly; at Speed 3
        // and a 0.02 s frame each step is 0.06 units.
        transform.position = Vector3.MoveTowards(transform.position, _currentTarget, step);

        // Controllo arrivo (usiamo una piccola soglia per evitare oscillazioni se velocità troppo alta)
        if (Vector3.Distance(transform.position, _currentTarget) < 0.001f)
        {
            SwitchTarget();
        }
    }

    void SwitchTarget()
    {
        _isMovingToFinish = !_isMovingToFinish;
        _currentTarget = _isMovingToFinish ? FinishPos.position : StartPos.position;
        // The pause starts on the arrival frame, so the next leg begins only after WaitTime has
        // run out.
        _waitCounter = WaitTime;
    }

    void OnDrawGizmos()
    {
        if (StartPos != null && FinishPos != null)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(StartPos.position, FinishPos.position);
            Gizmos.DrawWireCube(StartPos.position, transform.localScale);
            Gizmos.DrawWireCube(FinishPos.position, transform.localScale);
        }
    }
}
