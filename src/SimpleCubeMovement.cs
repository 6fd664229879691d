/*
 * Moves a CharacterController from WASD or arrow keys along world X and Z, with eased starts and
 * stops, turning toward the input, gravity, and a jump with coyote time and input buffering.
 * Update runs its steps in a fixed order each frame, ending in the single Move call. Standing on
 * an object with the moving-platform tag makes the character follow that object's motion and
 * turns. That motion is measured against a point recorded after each move, found by a sphere cast
 * or, failing that, by the controller's collision callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class SimpleCubeMovement : MonoBehaviour
{
    [Header("Settings")]
    [Tooltip("Velocità di camminata (WalkSpeed)")]
    [SerializeField] private float WalkSpeed = 6f;
    [Tooltip("Velocità di corsa (RunSpeed)")]
    [SerializeField] private float RunSpeed = 12f;
    [Tooltip("Altezza del salto")]
    [SerializeField] private float JumpHeight = 8f;
    [Tooltip("Accelerazione")]
    [SerializeField] private float Acceleration = 10f;
    [Tooltip("Decelerazione")]
    [SerializeField] private float Deceleration = 10f;
    [Tooltip("Gravità")]
    [SerializeField] private float Gravity = 40f;
    [Tooltip("Velocità di caduta massima")]
    [SerializeField] private float MaximumFallSpeed = 20f;
    [Tooltip("Velocità di rotazione (gradi al secondo)")]
    [SerializeField] private float RotationSpeed = 720f;

    [Header("Jump Settings")]
    [Tooltip("Tempo di tolleranza per saltare dopo essere usciti da una piattaforma (Coyote Time)")]
    [SerializeField] private float CoyoteTime = 0.1f;
    [Tooltip("Tempo di memoria del comando di salto prima di toccare terra (Jump Buffer)")]
    [SerializeField] private float JumpBufferTime = 0.1f;

    [Header("Animation")]
    [SerializeField] private Animator anim;
    [SerializeField] private AnimationClip jumpAnim;

    [Header("Input")]
    [SerializeField] private bool InputAuthorized = true;
    /// <summary>
    /// Lets other scripts lock the controls; while false no movement or jump input is read.
    /// </summary>
    public bool IsInputAuthorized { get => InputAuthorized; set => InputAuthorized = value; }

    [Header("Moving Platform")]
    [Tooltip("Tag usato per identificare le piattaforme mobili")]
    [SerializeField] private string MovingPlatformTag = "MovingPlatform";
    
    [Header("Audio")]
    [SerializeField] private AudioClip jumpSound;
    [SerializeField] private AudioSource audioSource;
    
    private CharacterController _controller;
    private Vector3 _currentVelocity;
    private Vector2 _input;
    /// <summary>
    /// Eased input actually used for velocity; it lags _input by the acceleration and deceleration
    /// curves.
    /// </summary>
    private Vector2 _lerpedInput;
    private float _accelerationRate;
    
    // Timers
    private float _coyoteTimeCounter;
    private float _jumpBufferCounter;

    // Platform Tracking
    private Transform _activePlatform;
    // The platform was found by the collision backup alone, so each move looks for it again.
    private bool _platformFromCollision;
    /// <summary>
    /// Character position in the platform's local space and in world space after the last move; the
    /// local point transformed again, minus the world point, is how far the platform carried the
    /// character.
    /// </summary>
    private Vector3 _activePlatformLocalPoint;
    private Vector3 _activePlatformGlobalPoint;
    private Quaternion _activePlatformLocalRotation;
    private Quaternion _activePlatformGlobalRotation;

    void Awake()
    {
        _controller = GetComponent<CharacterController>();
        // These overwrite any Animator and AudioSource set in the Inspector with the ones on this
        // object and its children.
        anim = GetComponent<Animator>();
        audioSource = GetComponentInChildren<AudioSource>();
    }

    void Update()
    {
        // Timers come first so they read isGrounded as left by the previous frame's Move, which is
        // where CharacterController sets it.
        UpdateJumpCounters();
        HandleInput();
        CalculateVelocity();
        RotateCharacter();
        ApplyGravity();
        
        ProcessMovement();
    }

    void UpdateJumpCounters()
    {
        if (_controller.isGrounded)
            _coyoteTimeCounter = CoyoteTime;
        else
            _coyoteTimeCounter -= Time.deltaTime;

        if (_jumpBufferCounter > 0)
            _jumpBufferCounter -= Time.deltaTime;
    }

    void HandleInput()
    {
        // Returning early also leaves isWalking at its last value, and a buffered jump keeps
        // counting down meanwhile.
        if (!InputAuthorized)
        {
             _input = Vector2.zero;
             return;
        }

        float x = 0;
        float z = 0;
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow)) z += 1;
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow)) z -= 1;
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)) x -= 1;
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) x += 1;

        bool isMoving = (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow) ||
            Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow) ||
            Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) ||
            Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow));

        anim.SetBool("isWalking", isMoving);

        _input = new Vector2(x, z);
        Debug.Log(_input);

        // Cattura comando di salto
        if (Input.GetKeyDown(KeyCode.Space))
            _jumpBufferCounter = JumpBufferTime;

        // Esecuzione salto
        if (_jumpBufferCounter > 0 && _coyoteTimeCounter > 0)
        {
            Jump();
            _jumpBufferCounter = 0;
            _coyoteTimeCounter = 0;
            // Dropping the platform here keeps it from adding its motion on the jump frame.
            _activePlatform = null; 
        }
    }

    void CalculateVelocity()
    {
        Vector2 normalizedInput = _input.normalized;
        
        if (normalizedInput.magnitude == 0)
        {
            // The Lerp factor is Deceleration * deltaTime, so at 10 and 60 fps about 17% of the
            // remaining rate goes each frame.
            _accelerationRate = Mathf.Lerp(_accelerationRate, 0, Deceleration * Time.deltaTime);
            _lerpedInput = Vector2.Lerp(_lerpedInput, Vector2.zero, Time.deltaTime * Deceleration);
        }
        else
        {
            _accelerationRate = Mathf.Lerp(_accelerationRate, 1, Acceleration * Time.deltaTime);
            // While a key is held, the rate goes 0, 0.17, 0.31 and on toward 1 at Acceleration 10
            // and 60 fps, and the unit input is clipped to that length.
            _lerpedInput = Vector2.ClampMagnitude(normalizedInput, _accelerationRate);
        }
        
        Vector3 localVelocity = new Vector3(_lerpedInput.x, 0, _lerpedInput.y);
        // Velocity is in world axes, so W always moves along +Z whatever the facing; y is left to
        // ApplyGravity and the jump.
        localVelocity *= WalkSpeed;
        _currentVelocity.x = localVelocity.x;
        _currentVelocity.z = localVelocity.z;
    }

    void RotateCharacter()
    {
        // Ruota solo se c'è input
        if (_input.magnitude > 0.1f)
        {
            Vector3 moveDir = new Vector3(_input.x, 0, _input.y).normalized;
            if (moveDir != Vector3.zero)
            {
                Quaternion targetRotation = Quaternion.LookRotation(moveDir, Vector3.up);
                // Turns toward the raw input at no more than RotationSpeed degrees per second; 720
                // covers a half turn in 0.25 s.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, RotationSpeed * Time.deltaTime);
            }
        }
    }

    void ApplyGravity()
    {
        if (_controller.isGrounded)
        {
            if (_currentVelocity.y < 0)
                _currentVelocity.y = -Gravity * 0.1f; // Piccola forza verso terra per stare attaccati ai pendii/piattaforme
        }
        else
        {
            _currentVelocity.y -= Gravity * Time.deltaTime;
            // Airborne speed falls by Gravity per second down to -MaximumFallSpeed: at defaults it
            // drops 40 per second and stops at -20.
            _currentVelocity.y = Mathf.Max(_currentVelocity.y, -MaximumFallSpeed);
        }
    }

    void Jump()
    {
        // A jump still animating is stopped, so its end doesn't clear isJumping during this one.
        StopAllCoroutines();
        // StartCoroutine runs WaitTimeJump up to its first yield at once, so the upward speed is
        // already set when ApplyGravity runs this frame.
        StartCoroutine(WaitTimeJump());
    }

    void ProcessMovement()
    {
        Vector3 velocity = _currentVelocity * Time.deltaTime;

        // Se siamo su una piattaforma, calcoliamo il delta di movimento della piattaforma e della rotazione
        if (_activePlatform != null)
        {
            // Movimento
            Vector3 platformMovementDelta = _activePlatform.TransformPoint(_activePlatformLocalPoint) - _activePlatformGlobalPoint;
            if (platformMovementDelta.magnitude > 0.0001f)
            {
                velocity += platformMovementDelta;
            }

            // Rotazione
            Quaternion platformRotationDelta = (_activePlatform.rotation * _activePlatformLocalRotation) * Quaternion.Inverse(_activePlatformGlobalRotation);
            if (platformRotationDelta != Quaternion.identity)
            {
                // Multiplying on the left turns the character in world space by the platform's own
                // turn.
                transform.rotation = platformRotationDelta * transform.rotation;
            }
        }

        // Clearing a collision-found platform before Move lets OnControllerColliderHit, which acts
        // only when _activePlatform is null, find it again during this move.
        if (_platformFromCollision) _activePlatform = null;
        _controller.Move(velocity);

        // Runs after Move so the recorded points match the new position and next frame's delta
        // starts from here.
        UpdatePlatformInfo();
    }

    void UpdatePlatformInfo()
    {
        // Usiamo un raggio più corto partendo da dentro la capsula per rilevare la piattaforma
        if (_controller.isGrounded)
        {
            RaycastHit hit;
            float radius = _controller.radius;
            // Distanza: Radius + 0.5f per coprire l'intero spazio SKIN tra il centro e il fondo
            if (Physics.SphereCast(transform.position + Vector3.up * radius, radius * 0.9f, Vector3.down, out hit, radius + 0.5f))
            {
                if (hit.transform.CompareTag(MovingPlatformTag))
                {
                    if (_activePlatform != hit.transform) 
                        Debug.Log($"<color=green>[SimpleCubeMovement]</color> Stand on Moving Platform: {hit.transform.name}");

                    _activePlatform = hit.transform;
                    _activePlatformLocalPoint = _activePlatform.InverseTransformPoint(transform.position);
                    _activePlatformGlobalPoint = transform.position;
                    _activePlatformLocalRotation = Quaternion.Inverse(_activePlatform.rotation) * transform.rotation;
                    _activePlatformGlobalRotation = transform.rotation;
                    _platformFromCollision = false;
                    return;
                }
            }
        }
        
        // Standing on anything else, or leaving the ground, clears the platform, unless this move's
        // collision found it.
        if (!_controller.isGrounded || !_platformFromCollision) _activePlatform = null;
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Se il raycast non ha trovato la piattaforma, prova un rilevamento secondario via collisione
        if (_activePlatform == null && hit.moveDirection.y < -0.9f && hit.gameObject.CompareTag(MovingPlatformTag))
        {
             Debug.Log($"<color=green>[SimpleCubeMovement]</color> Backup detection: Stand on {hit.transform.name}");
             _activePlatform = hit.transform;
             _activePlatformLocalPoint = _activePlatform.InverseTransformPoint(transform.position);
             _activePlatformGlobalPoint = transform.position;
             _activePlatformLocalRotation = Quaternion.Inverse(_activePlatform.rotation) * transform.rotation;
             _activePlatformGlobalRotation = transform.rotation;
             _platformFromCollision = true;
        }
    }
	
	private IEnumerator WaitTimeJump()
	{
		_currentVelocity.y = JumpHeight;
        anim.SetBool("isJumping", true);
        audioSource.PlayOneShot(jumpSound);
		yield return new WaitForSeconds(jumpAnim.length);
		anim.SetBool("isJumping", false);
	}
}
