/*
 * Once Initialize sets a world target and a speed, slides its object there at that speed and
 * destroys it on arrival; until then it does nothing.
 */
using UnityEngine;

public class SimpleDrop : MonoBehaviour
{
    private Vector3 _targetPosition;
    private float _speed;
    private bool _initialized = false;

    public void Initialize(Vector3 targetPos, float speed)
    {
        _targetPosition = targetPos;
        _speed = speed;
        _initialized = true;
    }

    void Update()
    {
        if (!_initialized) return;

        float step = _speed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, _targetPosition, step);

        // A squared distance below 0.01 means it is removed within 0.1 units of the target.
        if (Vector3.SqrMagnitude(transform.position - _targetPosition) < 0.01f)
        {
            Destroy(gameObject);
        }
    }
}
