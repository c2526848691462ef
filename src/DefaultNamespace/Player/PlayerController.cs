/*
 * Turns player input into CharacterController motion each frame, with camera-relative walking,
 * double-tap running, jumping, dashing, knockback and timed slows. Both overload sets of each On*
 * handler lead into the same private Jump, StartDash and Interact methods, so either Input System
 * invocation style works. Update does nothing but stop the animation while the pause menu, result
 * screen or dialogue is up, or once PlayerHealth reports death. Otherwise it runs running, timers
 * and gravity before building the velocity. Dashes spend PlayerStats stamina, and PlayerHealth
 * reads IsDashing to ignore damage.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using DefaultNamespace.Audio;

namespace DefaultNamespace.Player
{
    [RequireComponent(typeof(CharacterController))]
    public class PlayerController : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private Transform _cameraTransform;

        [Header("Movement")]
        [SerializeField] private float _moveSpeed = 5f;
        [SerializeField] private float _runSpeed = 8f;
        /// <summary>
        /// Seconds of unscaled time allowed between two forward-key presses to start running;
        /// presses 0.2s apart run with the default 0.3.
        /// </summary>
        [SerializeField] private float _doubleTapWindow = 0.3f;
        [SerializeField] private float _rotationSpeed = 12f;
        [SerializeField] private bool _modelFacesBackward = true;
        /// <summary>
        /// Extra yaw applied on top of the look rotation; FacingDirection undoes it so dashes still
        /// go where the model visually points.
        /// </summary>
        [SerializeField, Range(-180f, 180f)] private float _modelYawOffset = 0f;

        [Header("Jump")]
        [SerializeField] private float _jumpHeight = 1.5f;
        /// <summary>
        /// Must be negative: Jump takes the square root of jumpHeight * -2 * gravity.
        /// </summary>
        [SerializeField] private float _gravity = -20f;

        [Header("Dash")]
        [SerializeField] private float _dashSpeed = 15f;
        [SerializeField] private float _dashDuration = 0.2f;
        [SerializeField] private float _dashCooldown = 0.5f;

        private CharacterController _characterController;
        private PlayerStats _stats;
        private IPlayerAnimation _animation;
        private PlayerHealth _health;
        private Vector2 _moveInput;
        private float _verticalVelocity;
        private bool _isDashing;
        private bool _isRunning;
        private float _dashTimer;
        private float _dashCooldownTimer;
        private Vector3 _dashDirection;
        /// <summary>
        /// Added on top of walk or dash velocity until _knockbackUntil, then zeroed in Update.
        /// </summary>
        private Vector3 _knockbackVelocity;
        private float _knockbackUntil;
        /// <summary>
        /// Starting far in the past keeps the first press from counting as a double tap.
        /// </summary>
        private float _lastForwardTapAt = -10f;
        /// <summary>
        /// Only used while Time.time is before _slowUntil; otherwise movement runs at full speed.
        /// </summary>
        private float _slowMultiplier = 1f;
        private float _slowUntil;
        /// <summary>
        /// Lets the E key poll and the Interact action fire in the same frame without interacting
        /// twice.
        /// </summary>
        private int _lastInteractFrame = -1;
        public bool IsDashing => _isDashing;
        /// <summary>
        /// Model front in world space: flips transform.forward for backward-built models, then
        /// rotates by the negative yaw offset.
        /// </summary>
        public Vector3 FacingDirection => Quaternion.AngleAxis(-_modelYawOffset, Vector3.up) * (_modelFacesBackward ? -transform.forward : transform.forward);

        public void SetCameraTransform(Transform cameraTransform)
        {
            _cameraTransform = cameraTransform;
        }

        public void ApplySlow(float multiplier, float duration)
        {
            // The newest multiplier always replaces the old one, clamped to 0.1–1, but the end
            // time only ever extends: a slow ending at 5s, with a 1s slow applied at 3s, still
            // ends at 5s.
            _slowMultiplier = Mathf.Clamp(multiplier, 0.1f, 1f);
            _slowUntil = Mathf.Max(_slowUntil, Time.time + duration);
        }

        public void ApplyKnockback(Vector3 direction, float speed, float duration)
        {
            direction.y = 0f;
            // Dashing ignores knockback, as does a flattened direction shorter than 0.1 (squared
            // length under 0.01).
            if (_isDashing || direction.sqrMagnitude < 0.01f) return;
            _knockbackVelocity = direction.normalized * speed;
            _knockbackUntil = Time.time + duration;
        }

        private void OnControllerColliderHit(ControllerColliderHit hit)
        {
            var killer = hit.collider.GetComponentInParent<KillOnTouch>();
            if (killer != null) killer.TryKill(_health, hit.normal);
        }

        private void Awake()
        {
            _characterController = GetComponent<CharacterController>();
            _stats = GetComponent<PlayerStats>();
            _animation = GetComponent<IPlayerAnimation>();
            _health = GetComponent<PlayerHealth>();

            // Falls back to the main camera if none was assigned in the inspector.
            if (_cameraTransform == null && Camera.main != null)
            {
                _cameraTransform = Camera.main.transform;
            }
        }

        private void Update()
        {
            // While any overlay is open, timers, gravity and dash countdowns are frozen too, since
            // nothing below runs.
            if (GamePauseMenu.IsPaused || GameResultScreen.IsVisible || DefaultNamespace.Dialogue.ShrimpDialogueScreen.IsOpen)
            {
                _animation?.SetMovement(Vector2.zero, false);
                return;
            }
            // Runs on every unpaused frame, even after death.
            HealingPickup.UpdateNearby(transform);

            if (Keyboard.current?.eKey.wasPressedThisFrame == true) Interact();

            // A dead player is not moved at all, so gravity stops as well.
            if (_health != null && !_health.IsAlive)
            {
                _animation?.SetMovement(Vector2.zero, false);
                return;
            }

            UpdateRunning();
            // Timers run before the velocity is chosen, so a dash that expires this frame already
            // uses normal movement.
            UpdateTimers();
            HandleGravity();

            if (!_isDashing)
            {
                HandleRotation();
            }

            // Dash velocity replaces walking entirely and is not affected by slows.
            var horizontalVelocity = _isDashing ? HandleDash() : HandleMovement();
            if (Time.time < _knockbackUntil) horizontalVelocity += _knockbackVelocity;
            else _knockbackVelocity = Vector3.zero;
            Vector3 velocity = horizontalVelocity;
            velocity.y = _verticalVelocity;

            _characterController.Move(velocity * Time.deltaTime);
            _animation?.SetMovement(_moveInput, _isRunning);
        }

        private void UpdateRunning()
        {
            var forwardKey = Keyboard.current?.wKey;
            if (forwardKey == null)
            {
                _isRunning = false;
                return;
            }

            if (forwardKey.wasPressedThisFrame)
            {
                // Running is decided at press time: presses at 1.0s and 1.25s with a 0.3s window
                // start a run.
                _isRunning = Time.unscaledTime - _lastForwardTapAt <= _doubleTapWindow;
                _lastForwardTapAt = Time.unscaledTime;
            }

            // The run ends when W is released or forward input drops to 0.1 or below.
            if (!forwardKey.isPressed || _moveInput.y <= 0.1f)
            {
                _isRunning = false;
            }
        }

        public void OnMove(InputAction.CallbackContext context)
        {
            _moveInput = context.ReadValue<Vector2>();
        }

        public void OnMove(InputValue value)
        {
            _moveInput = value.Get<Vector2>();
        }

        public void OnJump(InputAction.CallbackContext context)
        {
            // Only the performed phase triggers, not started or canceled.
            if (!context.performed) return;
            Jump();
        }

        public void OnJump(InputValue value)
        {
            if (value.isPressed) Jump();
        }

        public void OnDash(InputAction.CallbackContext context)
        {
            if (!context.performed) return;
            StartDash();
        }

        public void OnDash(InputValue value)
        {
            if (value.isPressed) StartDash();
        }

        public void OnPause(InputAction.CallbackContext context)
        {
            if (context.performed) GamePauseMenu.Toggle();
        }

        public void OnPause(InputValue value)
        {
            if (value.isPressed) GamePauseMenu.Toggle();
        }

        public void OnInteract(InputAction.CallbackContext context)
        {
            if (context.performed) Interact();
        }

        public void OnInteract(InputValue value)
        {
            if (value.isPressed) Interact();
        }

        public void OnContinue(InputAction.CallbackContext context)
        {
            if (context.performed) GameResultScreen.Continue();
        }

        public void OnContinue(InputValue value)
        {
            if (value.isPressed) GameResultScreen.Continue();
        }

        private void Interact()
        {
            if (GamePauseMenu.IsPaused || GameResultScreen.IsVisible || DefaultNamespace.Dialogue.ShrimpDialogueScreen.IsOpen || _lastInteractFrame == Time.frameCount) return;
            _lastInteractFrame = Time.frameCount;
            // A nearby conversation takes priority; a healing pickup is tried only if none handled
            // the interaction.
            if (!DefaultNamespace.Dialogue.ShrimpConversation.TryInteractNearest(transform)) HealingPickup.TryUseNearest(transform);
        }

        private Vector3 HandleMovement()
        {
            if (_cameraTransform == null) return Vector3.zero;

            var cameraForward = GetCameraForward();
            var cameraRight = GetCameraRight();
            var moveDirection = cameraForward * _moveInput.y + cameraRight * _moveInput.x;
            // Normalizes only above length 1, so diagonal keys (about 1.414) are capped while
            // partial stick tilts keep their lower speed.
            if (moveDirection.sqrMagnitude > 1f) moveDirection.Normalize();

            float speedMultiplier = Time.time < _slowUntil ? _slowMultiplier : 1f;
            return moveDirection * (_isRunning ? _runSpeed : _moveSpeed) * speedMultiplier;
        }

        private Vector3 GetCameraForward()
        {
            var forward = _cameraTransform.forward;
            // Flattening keeps a tilted camera from pushing the player into or off the ground; a
            // straight-down camera yields a zero vector.
            forward.y = 0;
            forward.Normalize();
            return forward;
        }

        private Vector3 GetCameraRight()
        {
            var right = _cameraTransform.right;
            right.y = 0;
            right.Normalize();
            return right;
        }

        private void HandleRotation()
        {
            if (_cameraTransform == null) return;

            // Rotate model only when moving
            if (_moveInput.sqrMagnitude < 0.01f) return;

            var cameraForward = GetCameraForward();

            // Catches the zero vector from a vertical camera before LookRotation gets it.
            if (cameraForward.sqrMagnitude < 0.01f) return;

            // The player turns to the camera's look direction whenever there is any input, not to
            // the movement direction.
            var targetRotation = Quaternion.LookRotation(_modelFacesBackward ? -cameraForward : cameraForward) * Quaternion.Euler(0f, _modelYawOffset, 0f);

            // Eases a fraction of the remaining angle each frame: 12 * 0.016 is about 0.19 per
            // frame at 60 fps.
            transform.rotation = Quaternion.Slerp(
                transform.rotation,
                targetRotation,
                _rotationSpeed * Time.deltaTime
            );
        }

        private void Jump()
        {
            if (GamePauseMenu.IsPaused || GameResultScreen.IsVisible || DefaultNamespace.Dialogue.ShrimpDialogueScreen.IsOpen) return;
            if (!_characterController.isGrounded) return;

            // Launch speed is sqrt(2·h·|g|): 1.5 and -20 give sqrt(60), about 7.75.
            _verticalVelocity = Mathf.Sqrt(_jumpHeight * -2f * _gravity);
        }

        private void HandleGravity()
        {
            if (_characterController.isGrounded && _verticalVelocity < 0)
            {
                // A small downward speed keeps the controller pressed to the ground so isGrounded
                // stays true on the next Move.
                _verticalVelocity = -2f;
            }

            _verticalVelocity += _gravity * Time.deltaTime;
        }

        private void StartDash()
        {
            // All other checks come before the stamina spend, so stamina is taken only when the
            // dash will actually start.
            if (GamePauseMenu.IsPaused || GameResultScreen.IsVisible || DefaultNamespace.Dialogue.ShrimpDialogueScreen.IsOpen || _isDashing) return;
            if (_dashCooldownTimer > 0f) return;
            if (_stats != null && !_stats.TrySpendStamina(_stats.DashCost)) return;

            // Get dash direction based on input or facing direction
            var dashDirection = GetCameraRelativeDashDirection();
            // With no input the direction is zero and the dash goes along the model's facing.
            if (dashDirection.sqrMagnitude < 0.01f)
            {
                dashDirection = FacingDirection;
            }

            _dashDirection = dashDirection.normalized;
            _isDashing = true;
            _dashTimer = _dashDuration;
            _dashCooldownTimer = _dashCooldown;

            // The dash animation plays only for no input or pure forward input; other directions
            // keep the movement animation.
            if (_moveInput.sqrMagnitude < 0.01f || (_moveInput.y > 0.1f && Mathf.Abs(_moveInput.x) < 0.1f))
                _animation?.PlayDash(_dashDuration);
            else _animation?.ResumeMovement();

            AudioManager.Instance.PlayAt(AudioCue.Dash, transform.position);
        }

        private Vector3 GetCameraRelativeDashDirection()
        {
            if (_cameraTransform == null)
            {
                return FacingDirection;
            }

            var cameraForward = GetCameraForward();
            var cameraRight = GetCameraRight();
            // Zero input normalizes to a zero vector, which StartDash treats as no direction.
            return (cameraForward * _moveInput.y + cameraRight * _moveInput.x).normalized;
        }

        private Vector3 HandleDash()
        {
            return _dashDirection * _dashSpeed;
        }

        private void UpdateTimers()
        {
            // The cooldown counts down from dash start, during the dash: with 0.2s dashes and a
            // 0.5s cooldown, the next dash can start 0.5s after the last began.
            if (_dashCooldownTimer > 0)
            {
                _dashCooldownTimer -= Time.deltaTime;
            }

            if (_isDashing)
            {
                _dashTimer -= Time.deltaTime;
                // The dash ends on the first frame the timer reaches zero or below.
                if (_dashTimer <= 0)
                {
                    _isDashing = false;
                }
            }
        }
    }
}
