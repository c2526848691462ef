/*
 * Gameplay components for the player side of a level: healing pickups, a touch hazard, two overlay
 * HUD panels, body and camera setup, melee combat and two IPlayerAnimation implementations.
 * Enabled HealingPickup instances sit in a static registry. UpdateNearby picks the one whose
 * prompt is drawn, and TryUseNearest heals from the closest one in range and destroys it.
 * PlayerCombat turns an Attack press into a timed hit window, which Update resolves with a capsule
 * overlap. The hint and objective panels build their canvases in code and rewrite their text when
 * LocalizationManager.IsEnglish changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using DefaultNamespace.Localization;

namespace DefaultNamespace.Player
{
    /// <summary>
    /// Each pickup heals once by healAmount and then destroys its GameObject. interactionRadius is
    /// measured in world units from the pickup's position to the player's.
    /// </summary>
    [AddComponentMenu("SeelDoom/Healing Pickup")]
    public sealed class HealingPickup : MonoBehaviour
    {
        [SerializeField][Min(1f)] private float healAmount = 35f;
        [SerializeField][Min(0.5f)] private float interactionRadius = 3f;
        /// <summary>
        /// Registry of enabled pickups shared by all instances. FindNearest scans it linearly, so
        /// its cost grows with the number of pickups in the scene.
        /// </summary>
        private static readonly HashSet<HealingPickup> Pickups = new();
        /// <summary>
        /// The pickup whose prompt OnGUI draws. It is set by UpdateNearby and cleared when that
        /// pickup is disabled or consumed.
        /// </summary>
        private static HealingPickup nearest;

        /// <summary>
        /// Clears the static state at the start of each play session, so entries from a previous
        /// run that may refer to destroyed objects are not reused when statics survive between
        /// sessions.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetPickups() { Pickups.Clear(); nearest = null; }
        /// <summary>
        /// Registration follows enabled state, so a disabled pickup is neither found nor prompted.
        /// </summary>
        private void OnEnable() => Pickups.Add(this);
        private void OnDisable()
        {
            Pickups.Remove(this);
            // Clearing nearest keeps the static reference from outliving the pickup it points to.
            if (nearest == this) nearest = null;
        }

        /// <summary>
        /// Chooses the prompted pickup. It is null when the player is null, has no PlayerHealth, is
        /// dead or is already at full health, so the prompt shows only when healing can matter.
        /// Otherwise it is the closest pickup in range, or null.
        /// </summary>
        public static void UpdateNearby(Transform player)
        {
            PlayerHealth health = player != null ? player.GetComponent<PlayerHealth>() : null;
            nearest = health != null && health.IsAlive && health.CurrentHealth < health.MaxHealth ? FindNearest(player) : null;
        }
        public static bool TryUseNearest(Transform player)
        {
            // Returns true only when a pickup was actually consumed. It refuses while paused or
            // when there is no player.
            if (GamePauseMenu.IsPaused || player == null) return false;
            PlayerHealth health = player.GetComponent<PlayerHealth>();
            // Full health blocks use, so a pickup is not spent for nothing. For example, with 100
            // of MaxHealth 100 this returns false and the pickup stays.
            if (health == null || !health.IsAlive || health.CurrentHealth >= health.MaxHealth) return false;
            // Searches again instead of trusting nearest, so the result holds even if UpdateNearby
            // was not called this frame.
            HealingPickup pickup = FindNearest(player);
            if (pickup == null) return false;
            health.Heal(pickup.healAmount);
            // The static reference is cleared before Destroy, which Unity defers to the end of the
            // frame, so OnGUI stops drawing for it at once.
            if (nearest == pickup) nearest = null;
            Destroy(pickup.gameObject);
            return true;
        }
        /// <summary>
        /// Returns the enabled pickup with the smallest squared distance that lies inside that
        /// pickup's own radius, or null. With radius 3 the limit is 9, so a pickup 2.5 away (6.25)
        /// qualifies and one 3.2 away (10.24) does not. A pickup with a larger radius can therefore
        /// be chosen from farther away.
        /// </summary>
        private static HealingPickup FindNearest(Transform player)
        {
            HealingPickup result = null;
            float best = float.PositiveInfinity;
            foreach (HealingPickup pickup in Pickups)
            {
                // Unity's overloaded null check skips destroyed pickups that are still in the set.
                if (pickup == null || !pickup.isActiveAndEnabled) continue;
                float distance = (pickup.transform.position - player.position).sqrMagnitude;
                // Because the comparison is >=, a pickup at exactly the best distance so far does
                // not replace it. HashSet order is not defined, so a tie has no fixed winner.
                if (distance > pickup.interactionRadius * pickup.interactionRadius || distance >= best) continue;
                result = pickup; best = distance;
            }
            return result;
        }
        /// <summary>
        /// Only the prompted pickup draws, so at most one prompt shows at a time. The box is 280 by
        /// 48 pixels, centred horizontally, with its top 108 pixels above the bottom of the screen.
        /// </summary>
        private void OnGUI()
        {
            if (nearest != this || GamePauseMenu.IsPaused) return;
            string text = LocalizationManager.Text("E — Подлечиться", "E — Heal");
            GUI.Box(new Rect(Screen.width / 2f - 140f, Screen.height - 108f, 280f, 48f), text);
        }
        /// <summary>
        /// Editor-only view of the use radius when the object is selected.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, interactionRadius);
        }
    }

    /// <summary>
    /// Kills a PlayerHealth found on or above the touching collider. Trigger touches pass a zero
    /// normal, whose y of 0 never exceeds 0.55, so trigger contacts always kill. Solid collisions
    /// kill only when the first contact normal is mostly horizontal.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public sealed class KillOnTouch : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other) => Kill(other);
        /// <summary>
        /// Stay repeats the check every physics step while overlapping, so a player who was already
        /// inside before the hazard became active is still caught.
        /// </summary>
        private void OnTriggerStay(Collider other) => Kill(other);
        private void OnCollisionEnter(Collision collision)
        {
            // GetContact(0) needs at least one contact, so an empty collision is ignored.
            if (collision.contactCount == 0) return;
            TryKill(collision.collider.GetComponentInParent<PlayerHealth>(), collision.GetContact(0).normal);
        }
        /// <summary>
        /// Public so other code can apply the same rule with its own normal. A normal of (0, 1, 0)
        /// from landing on top gives |y| = 1 &gt; 0.55 and is ignored. A side normal of (1, 0.2, 0)
        /// gives 0.2 and kills.
        /// </summary>
        public void TryKill(PlayerHealth health, Vector3 contactNormal)
        {
            // Только боковые столкновения убивают игрока; стоять на контейнере безопасно.
            if (!isActiveAndEnabled || health == null || Mathf.Abs(contactNormal.y) > 0.55f) return;
            health.Kill();
        }
        private void Kill(Collider other) => TryKill(other.GetComponentInParent<PlayerHealth>(), Vector3.zero);
    }

    /// <summary>
    /// Builds a left-side overlay of eight key-and-action rows entirely in code and swaps the texts
    /// between Russian and English.
    /// </summary>
    public sealed class Level1ControlsHint : MonoBehaviour
    {
        /// <summary>
        /// The four arrays are indexed together by row, and the label arrays are sized from
        /// Keys.Length. All four must keep the same length and order.
        /// </summary>
        private static readonly string[] Keys = { "WASD", "Мышь", "ЛКМ", "Space", "Shift", "W ×2", "E", "Esc" };
        private static readonly string[] EnglishKeys = { "WASD", "Mouse", "LMB", "Space", "Shift", "W ×2", "E", "Esc" };
        private static readonly string[] RussianActions = { "Ходьба", "Камера", "Атака", "Прыжок", "Рывок", "Бег", "Лечение / действие", "Пауза" };
        private static readonly string[] EnglishActions = { "Move", "Camera", "Attack", "Jump", "Dash", "Run", "Heal / interact", "Pause" };

        private GameObject canvasObject;
        private TMPro.TMP_Text title;
        private TMPro.TMP_Text[] keyLabels, actionLabels;
        /// <summary>
        /// The language currently shown. Update compares it with LocalizationManager.IsEnglish each
        /// frame, so the text is rewritten only on a change.
        /// </summary>
        private bool lastEnglish;

        /// <summary>
        /// Creates a new GameObject with this component, and Awake builds the UI during
        /// AddComponent.
        /// </summary>
        public static void Create() => new GameObject("Level1 Controls Hint").AddComponent<Level1ControlsHint>();

        /// <summary>
        /// BuildUi must run first because RefreshLanguage writes into the labels it creates.
        /// </summary>
        private void Awake() { BuildUi(); RefreshLanguage(); }

        private void Update()
        {
            if (lastEnglish != LocalizationManager.IsEnglish) RefreshLanguage();
        }

        private void RefreshLanguage()
        {
            lastEnglish = LocalizationManager.IsEnglish;
            title.text = lastEnglish ? "CONTROLS" : "УПРАВЛЕНИЕ";
            for (int i = 0; i < keyLabels.Length; i++)
            {
                keyLabels[i].text = lastEnglish ? EnglishKeys[i] : Keys[i];
                actionLabels[i].text = lastEnglish ? EnglishActions[i] : RussianActions[i];
            }
        }

        private void BuildUi()
        {
            // The canvas is a child of this object. The scaler targets 1920x1080, so every pixel
            // value below is in that reference space.
            canvasObject = new GameObject("Controls Canvas", typeof(RectTransform), typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler));
            canvasObject.transform.SetParent(transform, false);
            Canvas canvas = canvasObject.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay; canvas.sortingOrder = 15;
            UnityEngine.UI.CanvasScaler scaler = canvasObject.GetComponent<UnityEngine.UI.CanvasScaler>();
            scaler.uiScaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920, 1080);

            // Компактная, полупрозрачная HUD-панель у левого края экрана: игрок видит
            // управление сразу, а панель не перехватывает ввод.
            UnityEngine.UI.Image panel = new GameObject("Controls Panel", typeof(RectTransform), typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>();
            panel.transform.SetParent(canvasObject.transform, false);
            RectTransform panelRect = (RectTransform)panel.transform;
            panelRect.anchorMin = panelRect.anchorMax = new Vector2(0f, .5f);
            panelRect.pivot = new Vector2(0f, .5f);
            panelRect.anchoredPosition = new Vector2(26f, -45f);
            panelRect.sizeDelta = new Vector2(410f, 490f);
            panel.color = new Color(.05f, .09f, .13f, .78f);
            panel.raycastTarget = false;

            // The title sits 16 below the panel top. Rows start at 78 and step by 49, so the
            // eighth row (i = 7) spans 421 to 459, inside the 490-high panel.
            title = MakeText(panelRect, "Title", 22f, 16f, 370f, 46f, 29f);
            title.fontStyle = TMPro.FontStyles.Bold;
            keyLabels = new TMPro.TMP_Text[Keys.Length]; actionLabels = new TMPro.TMP_Text[Keys.Length];
            for (int i = 0; i < Keys.Length; i++)
            {
                float top = 78f + i * 49f;
                // The key column spans 22 to 137 and the action column 145 to 395, leaving an
                // 8-unit gap inside the 410-wide panel.
                keyLabels[i] = MakeText(panelRect, "Key " + i, 22f, top, 115f, 38f, 23f);
                keyLabels[i].color = new Color(.58f, .87f, .91f);
                actionLabels[i] = MakeText(panelRect, "Action " + i, 145f, top, 250f, 38f, 22f);
            }
        }

        /// <summary>
        /// Places a single-line label by its top-left corner. Anchors and pivot sit at the parent's
        /// top-left, so top is negated into anchoredPosition. Overflowing text is cut with an
        /// ellipsis instead of wrapping, and the label does not block raycasts.
        /// </summary>
        private static TMPro.TMP_Text MakeText(Transform parent, string name, float left, float top, float width, float height, float size)
        {
            TMPro.TextMeshProUGUI text = new GameObject(name, typeof(RectTransform), typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
            text.transform.SetParent(parent, false);
            RectTransform rect = (RectTransform)text.transform;
            rect.anchorMin = rect.anchorMax = new Vector2(0f, 1f); rect.pivot = new Vector2(0f, 1f);
            rect.anchoredPosition = new Vector2(left, -top); rect.sizeDelta = new Vector2(width, height);
            text.font = TMPro.TMP_Settings.defaultFontAsset; text.fontSize = size; text.color = Color.white;
            text.alignment = TMPro.TextAlignmentOptions.MidlineLeft; text.textWrappingMode = TMPro.TextWrappingModes.NoWrap;
            text.overflowMode = TMPro.TextOverflowModes.Ellipsis; text.raycastTarget = false;
            return text;
        }

        /// <summary>
        /// Removes the HUD canvas with the component, including when only the component is
        /// destroyed and the GameObject remains.
        /// </summary>
        private void OnDestroy() { if (canvasObject != null) Destroy(canvasObject); }
    }

    /// <summary>
    /// Fits the shared player components to this body. Awake sizes the CharacterController and the
    /// attack height, and ConfigureCamera points a Cinemachine camera at a child target.
    /// </summary>
    [RequireComponent(typeof(CharacterController), typeof(PlayerController), typeof(PlayerInput))]
    [RequireComponent(typeof(PlayerStats), typeof(PlayerHealth), typeof(PlayerCombat))]
    [RequireComponent(typeof(MiniSealAnimationController))]
    public sealed class MiniSealPlayer : MonoBehaviour
    {
        [SerializeField][Min(.1f)] private float cameraTargetHeight = 1.35f;
        [SerializeField][Min(1f)] private float cameraDistance = 5.5f;
        [SerializeField][Min(.1f)] private float colliderHeight = 1.4f;
        [SerializeField][Min(.1f)] private float colliderRadius = .45f;
        [SerializeField][Min(0f)] private float attackHeight = .9f;

        private void Awake()
        {
            CharacterController controller = GetComponent<CharacterController>();
            controller.height = colliderHeight; controller.radius = colliderRadius;
            // A centre at half the height puts the capsule bottom at the object's origin. With
            // height 1.4 the centre is 0.7, and the capsule spans 0 to 1.4.
            controller.center = Vector3.up * colliderHeight * .5f;
            // PlayerCombat uses this height for its hit capsule, so attacks sweep 0.9 above the
            // feet instead of at its serialized default.
            GetComponent<PlayerCombat>().SetAttackHeight(attackHeight);
        }

        /// <summary>
        /// Reuses an existing CameraTarget child or creates one, so repeated calls add no
        /// duplicates. A null camera is ignored.
        /// </summary>
        public void ConfigureCamera(Unity.Cinemachine.CinemachineCamera camera)
        {
            if (camera == null) return;
            Transform target = transform.Find("CameraTarget");
            if (target == null) { target = new GameObject("CameraTarget").transform; target.SetParent(transform, false); }
            target.localPosition = Vector3.up * cameraTargetHeight;
            target.localRotation = Quaternion.identity;
            camera.Follow = target; camera.LookAt = target;
            Unity.Cinemachine.CinemachineOrbitalFollow orbital = camera.GetComponent<Unity.Cinemachine.CinemachineOrbitalFollow>();
            if (orbital != null)
            {
                orbital.TargetOffset = Vector3.zero; orbital.Radius = cameraDistance;
                orbital.HorizontalAxis.Value = -180f;
            }
            Unity.Cinemachine.CinemachineHardLookAt lookAt = camera.GetComponent<Unity.Cinemachine.CinemachineHardLookAt>();
            if (lookAt != null) lookAt.LookAtOffset = Vector3.zero;
            camera.PreviousStateIsValid = false; // мгновенный сброс предыдущего состояния камеры
        }
    }

    /// <summary>Маленькая плашка целей в правом верхнем углу экрана на собственном холсте.</summary>
    public sealed class ObjectiveTracker : MonoBehaviour
    {
        /// <summary>
        /// Every goal ever set, in order. Goals whose index is below completedCount are shown as
        /// done.
        /// </summary>
        private readonly List<(string russian, string english)> goals = new();
        private TMPro.TMP_Text label;
        private int completedCount;
        private RectTransform panel;
        private bool displayedEnglish;

        /// <summary>
        /// The component sits on the canvas object itself, so Awake finds Canvas and CanvasScaler
        /// on the same GameObject.
        /// </summary>
        public static ObjectiveTracker Create()
        {
            // Это информативная маленькая плашка, а не перекрывающий оверлей.
            GameObject canvasObject = new GameObject("Objectives", typeof(RectTransform), typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler), typeof(ObjectiveTracker));
            return canvasObject.GetComponent<ObjectiveTracker>();
        }
        private void Awake()
        {
            Canvas canvas = GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay; canvas.sortingOrder = 12;
            UnityEngine.UI.CanvasScaler scaler = GetComponent<UnityEngine.UI.CanvasScaler>();
            scaler.uiScaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            panel = new GameObject("Objective Panel", typeof(RectTransform), typeof(UnityEngine.UI.Image)).GetComponent<RectTransform>();
            panel.SetParent(transform, false);
            panel.anchorMin = panel.anchorMax = new Vector2(1f, 1f);
            panel.pivot = new Vector2(1f, 1f);
            panel.anchoredPosition = new Vector2(-36f, -36f);
            panel.sizeDelta = new Vector2(530f, 100f);
            UnityEngine.UI.Image image = panel.GetComponent<UnityEngine.UI.Image>();
            image.color = new Color(.04f, .08f, .12f, .82f);
            image.raycastTarget = false;

            label = new GameObject("Objective", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
            label.transform.SetParent(panel, false);
            RectTransform rect = (RectTransform)label.transform;
            rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one;
            rect.offsetMin = new Vector2(22f, 8f); rect.offsetMax = new Vector2(-22f, -8f);
            label.font = TMPro.TMP_Settings.defaultFontAsset;
            label.fontSize = 25f;
            label.alignment = TMPro.TextAlignmentOptions.MidlineLeft;
            label.color = Color.white; label.raycastTarget = false;
        }
        public void Set(string russianGoal, string englishGoal)
        {
            // Новая цель сохраняет историю: все предыдущие цели отмечаются выполненными.
            if (goals.Count > 0) completedCount = goals.Count;
            // After Set(A) then Set(B), completedCount is 1, so A shows a check and B a bullet.
            goals.Add((russianGoal, englishGoal)); Refresh();
        }
        /// <summary>
        /// Marks every goal so far as done, including the latest. A later Set adds a new open goal.
        /// </summary>
        public void Complete() { completedCount = goals.Count; Refresh(); }
        private void Update()
        {
            // Refresh returns before recording the language while there are no goals, so this
            // check keeps firing every frame until the first goal is set.
            if (displayedEnglish != LocalizationManager.IsEnglish) Refresh();
        }
        private void Refresh()
        {
            if (label == null || goals.Count == 0) return;
            displayedEnglish = LocalizationManager.IsEnglish;
            // The panel grows by 44 per goal plus 48 for the header and padding. For example,
            // three goals give 48 + 132 = 180.
            panel.sizeDelta = new Vector2(530f, 48f + goals.Count * 44f);
            var builder = new System.Text.StringBuilder(LocalizationManager.Text("ЦЕЛИ", "OBJECTIVES"));
            for (int i = 0; i < goals.Count; i++)
            {
                builder.Append('\n');
                builder.Append(i < completedCount ? "✓ " : "• ");
                builder.Append(LocalizationManager.Text(goals[i].russian, goals[i].english));
            }
            label.text = builder.ToString();
        }
    }

    /// <summary>Анимации Mini SEAL: код переключает состояния Animator, но не
    /// двигает модель вручную поверх анимации.</summary>
    public sealed class MiniSealAnimationController : MonoBehaviour, IPlayerAnimation
    {
        [SerializeField] private Animator animator;
        [SerializeField] private string idleState = "Idle";
        [SerializeField] private string walkState = "Walk";
        [SerializeField] private string runState = "Run";
        /// <summary>
        /// The last state started through Play, or the walk state during the frozen idle pose. It
        /// stops a crossfade from restarting the state already playing.
        /// </summary>
        private string currentState;

        private void Awake()
        {
            if (animator == null) animator = GetComponentInChildren<Animator>();
            if (animator != null) animator.applyRootMotion = false;
        }

        /// <summary>
        /// Input with squared magnitude below 0.01 (length below 0.1) counts as standing still. Any
        /// movement restores speed 1, which undoes the frozen pose.
        /// </summary>
        public void SetMovement(Vector2 movement, bool running)
        {
            if (animator == null || animator.runtimeAnimatorController == null) return;
            if (movement.sqrMagnitude < .01f)
            {
                if (HasState(idleState))
                {
                    animator.speed = 1f;
                    Play(idleState);
                }
                else
                {
                    // Если отдельной анимации покоя нет, замораживаем первый кадр циклического
                    // Walk как позу покоя и не добавляем никакой процедурной деформации.
                    if (currentState != walkState) animator.Play(walkState, 0, 0f);
                    currentState = walkState;
                    animator.speed = 0f;
                }
                return;
            }

            animator.speed = 1f;
            // Here the running flag alone picks Run, whatever the direction.
            Play(running ? runState : walkState);
        }
        /// <summary>
        /// Forgetting currentState makes the next request crossfade again, even to the same state.
        /// </summary>
        public void ResumeMovement() => currentState = null;
        /// <summary>
        /// Dash reuses the run state, and the duration is not used.
        /// </summary>
        public void PlayDash(float duration) => Play(runState);
        public void PlayAttack(int comboIndex, float duration) { /* В SEAL_4007 нет отдельной боевой анимации; PlayerCombat наносит урон. */ }

        private void Play(string stateName)
        {
            // A missing state is ignored, so an Animator without Run or Idle keeps its current
            // state.
            if (stateName == currentState || !HasState(stateName)) return;
            // States are looked up in layer 0 under the path "Base Layer.<name>"; HasState uses
            // the same path.
            int hash = Animator.StringToHash("Base Layer." + stateName);
            currentState = stateName;
            animator.CrossFadeInFixedTime(hash, .1f);
        }
        private bool HasState(string stateName) => animator != null && animator.runtimeAnimatorController != null && animator.HasState(0, Animator.StringToHash("Base Layer." + stateName));
    }

    /// <summary>
    /// Handles the Attack input: it spends stamina, advances the combo and opens a short hit window
    /// that Update resolves.
    /// </summary>
    [RequireComponent(typeof(PlayerInput), typeof(PlayerStats))]
    public sealed class PlayerCombat : MonoBehaviour
    {
        [Header("Attack")]
        [SerializeField][Min(.1f)] private float _attackDuration = .55f;
        [SerializeField][Min(0f)] private float _hitDelay = .22f;
        [SerializeField][Min(.1f)] private float _comboResetTime = 1.2f;
        [SerializeField][Range(1, 3)] private int _comboLength = 3;
        [SerializeField][Min(0f)] private float _attackDistance = 2.7f;
        [SerializeField][Min(.1f)] private float _attackRadius = 1.5f;
        [SerializeField][Min(0f)] private float _attackHeight = 3f;
        [SerializeField] private LayerMask _targets = ~0;

        private PlayerInput _playerInput;
        private PlayerController _controller;
        private PlayerStats _stats;
        private IPlayerAnimation _animation;
        private InputAction _attackAction;
        private float _nextAttackAt;
        private float _comboResetAt;
        private float _hitAt;
        private float _hitUntil;
        private int _comboIndex;
        private bool _hitPending;
        /// <summary>
        /// Targets already damaged in the current swing. The set is cleared when a new attack
        /// starts.
        /// </summary>
        private readonly HashSet<IDamageable> _hitTargets = new HashSet<IDamageable>();

        public void SetAttackHeight(float height) => _attackHeight = Mathf.Max(0f, height);

        private void Awake()
        {
            _playerInput = GetComponent<PlayerInput>();
            _controller = GetComponent<PlayerController>();
            _stats = GetComponent<PlayerStats>();
            _animation = GetComponent<IPlayerAnimation>();
        }

        private void Start()
        {
            // Subscribing here covers the first enable, because OnEnable runs before Start while
            // _attackAction is still null.
            _attackAction = _playerInput.actions.FindAction("Player/Attack", false);
            if (_attackAction != null) _attackAction.performed += HandleAttackAction;
        }

        /// <summary>Заново подписывает атаку, когда компонент снова включается после отключения.</summary>
        private void OnEnable()
        {
            if (_attackAction != null) _attackAction.performed += HandleAttackAction;
        }

        private void OnDisable()
        {
            if (_attackAction != null) _attackAction.performed -= HandleAttackAction;
            // A swing interrupted by disabling never lands.
            _hitPending = false;
        }

        private void Update()
        {
            if (GamePauseMenu.IsPaused || GameResultScreen.IsVisible || DefaultNamespace.Dialogue.ShrimpDialogueScreen.IsOpen) return;

            // Between _hitAt and _hitUntil, ApplyHit runs every frame, and _hitTargets stops
            // repeat hits. The window closes after ApplyHit, so the frame that crosses _hitUntil
            // still gets one check.
            if (!_hitPending || Time.time < _hitAt) return;
            if (_stats.IsAlive) ApplyHit();
            if (Time.time >= _hitUntil) _hitPending = false;
        }

        private void HandleAttackAction(InputAction.CallbackContext context)
        {
            // Stamina is spent last, only after every other check passes, so a rejected press
            // costs nothing.
            if (GamePauseMenu.IsPaused || GameResultScreen.IsVisible || DefaultNamespace.Dialogue.ShrimpDialogueScreen.IsOpen || !_stats.IsAlive || (_controller != null && _controller.IsDashing) || Time.time < _nextAttackAt || !_stats.TrySpendStamina(_stats.AttackCost)) return;
            // With comboLength 3, timely presses give stages 1, 2, 3, 1 and so on, while a later
            // press restarts at 1. With the defaults, the next press must come within 0.55 + 1.2 =
            // 1.75 s of the previous one.
            _comboIndex = Time.time <= _comboResetAt ? (_comboIndex % _comboLength) + 1 : 1;
            _nextAttackAt = Time.time + _attackDuration;
            _comboResetAt = _nextAttackAt + _comboResetTime;
            // Урон наносится только в коротком окне после задержки удара, а не всю атаку.
            _hitAt = Time.time + Mathf.Min(_hitDelay, _attackDuration);
            // With the defaults the window opens 0.22 s after the press and closes at 0.42 s,
            // never past the end of the attack at 0.55 s.
            _hitUntil = Mathf.Min(_nextAttackAt, _hitAt + .2f);
            _hitPending = true;
            _hitTargets.Clear();
            // Animation is optional, and the hit is scheduled either way.
            _animation?.PlayAttack(_comboIndex, _attackDuration);
            DefaultNamespace.Audio.AudioManager.Instance.PlayAt(DefaultNamespace.Audio.AudioCue.PlayerSwing, transform.position);
        }

        private void ApplyHit()
        {
            // Каждая цель получает урон не более одного раза за удар.
            Vector3 direction = _controller != null ? _controller.FacingDirection : transform.forward;
            Vector3 start = transform.position + Vector3.up * _attackHeight + direction * .4f;
            Vector3 end = start + direction * _attackDistance;
            // The capsule starts 0.4 ahead of the body at attack height and reaches attackDistance
            // along the facing direction. Trigger colliders are included.
            Collider[] hits = Physics.OverlapCapsule(start, end, _attackRadius, _targets, QueryTriggerInteraction.Collide);
            bool hitAnyTarget = false;
            foreach (Collider hit in hits)
            {
                // Skips the player's own colliders.
                if (!hit.transform.IsChildOf(transform))
                {
                    IDamageable target = hit.GetComponentInParent<IDamageable>();
                    if (target != null && target.IsAlive && _hitTargets.Add(target))
                    {
                        // Each combo stage adds 25% damage.
                        float damage = _stats.AttackDamage * (1f + .25f * (_comboIndex - 1));
                        // For example, AttackDamage 10 gives 10, 12.5 and 15 for stages 1 to 3.
                        target.TakeDamage(damage);
                        hitAnyTarget = true;
                    }
                }
            }
            // One hit sound per call, played at the far end of the capsule, however many targets
            // were struck.
            if (hitAnyTarget)
                DefaultNamespace.Audio.AudioManager.Instance.PlayAt(DefaultNamespace.Audio.AudioCue.PlayerHit, end);
        }

        /// <summary>
        /// Mirrors the capsule geometry of ApplyHit, so both must change together.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Vector3 direction = GetComponent<PlayerController>()?.FacingDirection ?? transform.forward;
            Vector3 start = transform.position + Vector3.up * _attackHeight + direction * .4f;
            Vector3 end = start + direction * _attackDistance;
            Gizmos.DrawWireSphere(start, _attackRadius); Gizmos.DrawWireSphere(end, _attackRadius); Gizmos.DrawLine(start, end);
        }
    }

    /// <summary>
    /// Drives a blend-tree Animator. SetMovement feeds MoveX and MoveY and switches between
    /// Locomotion and Run, while dash and attack play timed action states that hold off movement
    /// switches until they end.
    /// </summary>
    public sealed class PlayerAnimationController : MonoBehaviour, IPlayerAnimation
    {
        private static readonly int MoveX = Animator.StringToHash("MoveX");
        private static readonly int MoveY = Animator.StringToHash("MoveY");
        [SerializeField] private Animator _animator;
        /// <summary>
        /// Time at which the current action ends, after which Update returns to movement.
        /// </summary>
        private float _actionUntil;
        private bool _playingAction;
        /// <summary>
        /// _runRequested is the latest request and _runPlaying the last one played, so movement
        /// replays only when they differ.
        /// </summary>
        private bool _runRequested;
        private bool _runPlaying;

        public void SetAnimator(Animator animator) { _animator = animator; if (_animator != null) _animator.applyRootMotion = false; }

        private void Awake()
        {
            if (_animator == null) _animator = GetComponentInChildren<Animator>();
            if (_animator != null) _animator.applyRootMotion = false;
        }

        private void Update()
        {
            if (_playingAction && Time.time >= _actionUntil)
            {
                _playingAction = false;
                PlayMovement();
            }
        }

        public void SetMovement(Vector2 movement, bool running)
        {
            if (_animator == null || _animator.runtimeAnimatorController == null) return;
            // The parameters are damped over 0.1 s, so blends ease toward new input instead of
            // jumping.
            _animator.SetFloat(MoveX, movement.x, .1f, Time.deltaTime);
            _animator.SetFloat(MoveY, movement.y, .1f, Time.deltaTime);
            // Run needs forward input above 0.1, so running sideways or backward stays in
            // Locomotion.
            _runRequested = running && movement.y > .1f;
            if (!_playingAction && _runRequested != _runPlaying) PlayMovement();
        }
        public void ResumeMovement() { _playingAction = false; PlayMovement(); }
        private void PlayMovement() { _runPlaying = _runRequested; Play(_runPlaying ? "Run" : "Locomotion"); }
        /// <summary>
        /// Stretches the action to at least the Belly clip's length so the clip can finish. For
        /// example, a 0.3 s dash with a 0.8 s clip holds the action for 0.8 s. The clip matches by
        /// its bare name or by a "|Belly" suffix.
        /// </summary>
        public void PlayDash(float duration)
        {
            float actualDuration = duration;
            if (_animator != null && _animator.runtimeAnimatorController != null)
                foreach (AnimationClip clip in _animator.runtimeAnimatorController.animationClips)
                    if (clip.name == "Belly" || clip.name.EndsWith("|Belly")) { actualDuration = Mathf.Max(duration, clip.length); break; }
            PlayAction("Belly", actualDuration);
        }
        /// <summary>
        /// Builds state names Attack1, Attack2 and so on from the combo index.
        /// </summary>
        public void PlayAttack(int comboIndex, float duration) => PlayAction("Attack" + comboIndex, duration);
        private void PlayAction(string stateName, float duration)
        {
            _playingAction = true; _actionUntil = Time.time + duration; Play(stateName);
        }
        private void Play(string stateName)
        {
            if (_animator == null || _animator.runtimeAnimatorController == null) return;
            int hash = Animator.StringToHash("Base Layer." + stateName);
            // An unknown state is skipped, but the action timer still runs, so movement switching
            // stays blocked for that duration.
            if (_animator.HasState(0, hash)) _animator.CrossFadeInFixedTime(hash, .08f);
        }
    }
}
