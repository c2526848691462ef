/*
 * Runs an orca boss fight and its on-screen health bar. OrcaBoss keeps health and raises
 * HealthChanged and Defeated. Each frame its Update either advances a timed attack or chases the
 * player across the ground. An attack that is not a tail strike is an area attack, announced by a
 * red ring drawn on the ground. Initialize must give it a player with a PlayerHealth before Update
 * does anything. OrcaBossHud listens to HealthChanged to size its bar and hides it when health
 * reaches zero.
 */
using DefaultNamespace.Player;
using DefaultNamespace.Localization;
using UnityEngine;

namespace DefaultNamespace.Enemies
{
    public sealed class OrcaBoss : MonoBehaviour, IDamageable
    {
        [SerializeField, Min(1f)] private float maxHealth = 320f;
        [SerializeField, Min(1f)] private float sightRange = 45f;
        [SerializeField, Min(0.1f)] private float runSpeed = 12f;
        [SerializeField, Min(0.1f)] private float attackCooldown = 1.65f;
        [SerializeField, Min(0.1f)] private float tailRange = 4.5f;
        [SerializeField, Min(0.1f)] private float areaRange = 10f;
        [SerializeField, Min(0.1f)] private float areaRadius = 5.5f;
        [SerializeField, Min(0f)] private float tailDamage = 22f;
        [SerializeField, Min(0f)] private float areaDamage = 28f;

        private Transform player;
        private PlayerHealth playerHealth;
        private OrcaAnimationPlayer animationPlayer;
        private Collider[] hitboxes;
        private LineRenderer warningCircle;
        private float currentHealth;
        /// <summary>
        /// These three are absolute times on the Time.time clock, set by BeginAttack and read by
        /// Update.
        /// </summary>
        private float nextAttackAt;
        private float attackHitAt;
        private float attackEndsAt;
        private float nextLineAt;
        /// <summary>
        /// Player position captured when an attack starts; an area attack lands here even if the
        /// player has moved away since.
        /// </summary>
        private Vector3 lockedPoint;
        private bool attackPending;
        private bool areaAttack;
        private bool attacking;
        /// <summary>
        /// Counts attacks since spawn; every even-numbered attack is an area attack.
        /// </summary>
        private int attackNumber;
        public bool IsAlive => currentHealth > 0f;
        public float CurrentHealth => currentHealth;
        public float MaxHealth => maxHealth;
        public float DeathAnimationDuration { get; private set; }
        public event System.Action<float, float> HealthChanged;
        public event System.Action Defeated;

        private void Awake()
        {
            currentHealth = maxHealth;
            animationPlayer = GetComponent<OrcaAnimationPlayer>();
            if (animationPlayer == null) animationPlayer = gameObject.AddComponent<OrcaAnimationPlayer>();
            hitboxes = GetComponentsInChildren<Collider>();
            // Falls back to a sphere collider when the model has none. The radius is divided by
            // the x scale so that it stays about 2.8 world units: at scale 2 the local radius is
            // 1.4. The 0.01 floor keeps the division away from zero.
            if (hitboxes.Length == 0)
            {
                var body = gameObject.AddComponent<SphereCollider>();
                float scale = Mathf.Max(0.01f, transform.lossyScale.x);
                body.radius = 2.8f / scale;
                body.center = Vector3.up * (1.3f / scale);
                hitboxes = new Collider[] { body };
            }
            CreateWarningCircle();
        }

        public void Initialize(Transform target)
        {
            player = target;
            playerHealth = target != null ? target.GetComponent<PlayerHealth>() : null;
            // The first battle line can appear no sooner than 2 seconds after a player is
            // assigned.
            if (player != null) nextLineAt = Time.time + 2f;
        }

        public void TakeDamage(float amount)
        {
            // Hits after death and non-positive amounts are ignored, so a negative value cannot
            // heal.
            if (!IsAlive || amount <= 0f) return;
            // With 320 health, a 400-point hit clamps health to 0, so the event fires with (0,
            // 320) and the death branch runs.
            currentHealth = Mathf.Max(0f, currentHealth - amount);
            HealthChanged?.Invoke(currentHealth, maxHealth);
            if (IsAlive) return;

            attackPending = false;
            attacking = false;
            warningCircle.enabled = false;
            foreach (Collider body in hitboxes)
                if (body != null) body.enabled = false;
            float duration = animationPlayer.Play("kill", loop: false);
            DeathAnimationDuration = duration;
            Defeated?.Invoke();
            // The object is removed at least 4 seconds after death, or half a second after the
            // death clip ends. A 2.8-second clip gives 4 seconds; a 5-second clip gives 5.5.
            Destroy(gameObject, Mathf.Max(4f, duration + 0.5f));
        }

        private void Update()
        {
            // A dead seal or a result screen ends the attack's warning ring; a pause keeps it.
            if ((playerHealth != null && !playerHealth.IsAlive) || GameResultScreen.IsVisible) warningCircle.enabled = false;
            if (!IsAlive || player == null || playerHealth == null || !playerHealth.IsAlive ||
                GamePauseMenu.IsPaused || GameResultScreen.IsVisible)
                return;

            // While an attack runs the orca neither moves nor turns. The hit is applied once, when
            // attackHitAt passes, and the ring is hidden at the same moment.
            if (attacking)
            {
                if (attackPending && Time.time >= attackHitAt)
                {
                    attackPending = false;
                    HitPlayer();
                    warningCircle.enabled = false;
                }

                if (Time.time >= attackEndsAt) attacking = false;
                return;
            }

            Vector3 toPlayer = player.position - transform.position;
            // Height is measured before y is flattened, so distance is purely horizontal and the
            // vertical gap is checked on its own.
            float heightDifference = Mathf.Abs(toPlayer.y);
            toPlayer.y = 0f;
            float distance = toPlayer.magnitude;
            // A player beyond sight range or more than 12 units above or below leaves the orca
            // standing in its Walk clip.
            if (distance > sightRange || heightDifference > 12f)
            {
                animationPlayer.Play("Walk");
                return;
            }

            if (Time.time >= nextLineAt)
            {
                OrcaBattleDialogue.TryShow(this);
                // After a line, the next one is tried 7 to 11 seconds later.
                nextLineAt = Time.time + Random.Range(7f, 11f);
            }

            if (distance > 0.1f)
            {
                Quaternion look = Quaternion.LookRotation(toPlayer.normalized);
                // The turn covers a fraction 9·deltaTime of the remaining angle, which is about
                // 0.15 per frame at 60 fps.
                transform.rotation = Quaternion.Slerp(transform.rotation, look,
                    9f * Time.deltaTime);
            }

            bool withinAttackHeight = heightDifference < 3.5f;
            // Attacks begin anywhere within areaRange, which is wider than tailRange; BeginAttack
            // then turns a distant start into an area attack.
            if (distance <= areaRange && withinAttackHeight && Time.time >= nextAttackAt)
            {
                BeginAttack();
                return;
            }

            if (distance > tailRange)
            {
                animationPlayer.Play("Run.001");
                Vector3 step = toPlayer.normalized * (runSpeed * Time.deltaTime);
                MoveOnGround(step);
            }
            else
            {
                animationPlayer.Play("Walk");
            }
        }

        private void BeginAttack()
        {
            attacking = true;
            attackPending = true;
            // The first attack at 3 units is a tail strike, and the second is always an area
            // attack. A third one started 7 units away is also an area attack, because it is
            // beyond tailRange. This check uses full 3D distance, unlike Update.
            areaAttack = (++attackNumber) % 2 == 0 ||
                Vector3.Distance(transform.position, player.position) > tailRange;
            lockedPoint = player.position;

            float impactDelay = areaAttack ? 0.9f : 0.55f;
            float duration = animationPlayer.Play(areaAttack ? "Hit.2" : "Hit", loop: false);
            attackHitAt = Time.time + impactDelay;
            // The attack lasts at least 0.35 s past impact. A 0.6 s tail clip gives an end at
            // max(0.6, 0.9) = 0.9 s, and with the 1.65 s cooldown the next attack can begin 2.55 s
            // after this one starts.
            attackEndsAt = Time.time + Mathf.Max(duration, impactDelay + 0.35f);
            nextAttackAt = attackEndsAt + attackCooldown;
            if (areaAttack) DrawWarningCircle();
        }

        private void HitPlayer()
        {
            if (playerHealth == null || !playerHealth.IsAlive) return;

            // Area damage is centred on the locked point. A tail strike measures from the orca and
            // requires the player in front of it: a dot product above 0.1 means within about 84
            // degrees of forward.
            Vector3 origin = areaAttack ? lockedPoint : transform.position;
            Vector3 target = player.position - origin;
            float heightDifference = Mathf.Abs(target.y);
            target.y = 0f;
            if (areaAttack)
            {
                if (target.magnitude <= areaRadius && heightDifference < 3f)
                    playerHealth.TakeDamage(areaDamage);
            }
            else if (target.magnitude <= tailRange && heightDifference < 3f &&
                Vector3.Dot(transform.forward, target.normalized) > 0.1f)
            {
                playerHealth.TakeDamage(tailDamage);
            }
        }

        private void MoveOnGround(Vector3 step)
        {
            Vector3 next = transform.position + step;
            // The ray starts 5 units above the next point and runs 15 units down, so ground from 5
            // above to 10 below counts. The orca's own colliders are skipped, and if nothing is
            // hit the step keeps its current height.
            RaycastHit[] hits = Physics.RaycastAll(next + Vector3.up * 5f,
                Vector3.down, 15f, ~0, QueryTriggerInteraction.Ignore);
            float nearest = float.PositiveInfinity;
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.transform.IsChildOf(transform)) continue;
                if (hit.distance >= nearest) continue;
                nearest = hit.distance;
                next.y = hit.point.y;
            }
            transform.position = next;
        }

        private void CreateWarningCircle()
        {
            var circle = new GameObject("Orca Area Warning");
            warningCircle = circle.AddComponent<LineRenderer>();
            // 65 points spaced over 64 intervals, so the last point lands on the first and the
            // ring closes.
            warningCircle.positionCount = 65;
            warningCircle.loop = true;
            warningCircle.useWorldSpace = true;
            warningCircle.widthMultiplier = 0.18f;
            warningCircle.startColor = warningCircle.endColor = new Color(1f, 0.2f, 0.12f);
            Shader shader = Shader.Find("Sprites/Default");
            // Without the shader the renderer keeps its default material.
            if (shader != null) warningCircle.material = new Material(shader);
            warningCircle.enabled = false;
        }

        private void DrawWarningCircle()
        {
            warningCircle.enabled = true;
            for (int i = 0; i < warningCircle.positionCount; i++)
            {
                // For 65 points, angle = i·2π/64; for example i = 16 gives π/2, which places the
                // point areaRadius along +z.
                float angle = i * Mathf.PI * 2f / (warningCircle.positionCount - 1);
                warningCircle.SetPosition(i, lockedPoint +
                    new Vector3(Mathf.Cos(angle) * areaRadius, 0.15f,
                        Mathf.Sin(angle) * areaRadius));
            }
        }

        private void OnDestroy()
        {
            if (warningCircle != null)
            {
                // The material and ring object were created at runtime and are not children of the
                // orca, so they are destroyed here explicitly.
                if (warningCircle.material != null) Destroy(warningCircle.material);
                Destroy(warningCircle.gameObject);
            }
        }
    }

    [RequireComponent(typeof(OrcaBoss))]
    public sealed class OrcaBossHud : MonoBehaviour
    {
        private OrcaBoss boss;
        private GameObject canvasObject;
        private RectTransform healthFill;

        private void Awake()
        {
            boss = GetComponent<OrcaBoss>();
            CreateUi();
        }

        private void OnEnable()
        {
            boss.HealthChanged += UpdateHealth;
            // Refreshing right away makes the bar correct even when it is enabled after damage has
            // already been taken.
            UpdateHealth(boss.CurrentHealth, boss.MaxHealth);
        }

        private void OnDisable() => boss.HealthChanged -= UpdateHealth;

        private void OnDestroy()
        {
            // The canvas is a separate root object, so it does not go away with the boss and is
            // destroyed here.
            if (canvasObject != null) Destroy(canvasObject);
        }

        private void UpdateHealth(float current, float maximum)
        {
            if (healthFill != null)
                healthFill.anchorMax = new Vector2(Mathf.Clamp01(current / maximum), 1f);
            // At zero health the whole HUD is hidden rather than left showing an empty bar.
            if (current <= 0f && canvasObject != null)
                canvasObject.SetActive(false);
        }

        private void CreateUi()
        {
            canvasObject = new GameObject("Orca Boss HUD", typeof(RectTransform),
                typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler));
            var canvas = canvasObject.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 20;

            var scaler = canvasObject.GetComponent<UnityEngine.UI.CanvasScaler>();
            scaler.uiScaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // Layout values below are in units of a 1920×1080 reference screen, which are scaled
            // to the actual screen size.
            scaler.referenceResolution = new Vector2(1920f, 1080f);

            var panel = new GameObject("Boss Health", typeof(RectTransform))
                .GetComponent<RectTransform>();
            panel.SetParent(canvasObject.transform, false);
            // The panel is an 800×90 block anchored at bottom centre and lifted 35 units.
            panel.anchorMin = panel.anchorMax = new Vector2(0.5f, 0f);
            panel.pivot = new Vector2(0.5f, 0f);
            panel.anchoredPosition = new Vector2(0f, 35f);
            panel.sizeDelta = new Vector2(800f, 90f);

            TMPro.TextMeshProUGUI label = new GameObject("Name",
                typeof(RectTransform), typeof(TMPro.TextMeshProUGUI))
                .GetComponent<TMPro.TextMeshProUGUI>();
            label.transform.SetParent(panel, false);
            var labelRect = (RectTransform)label.transform;
            // The name label fills the top 54% of the panel; the bar below it is a 28-unit strip
            // along the bottom edge.
            labelRect.anchorMin = new Vector2(0f, 0.46f);
            labelRect.anchorMax = Vector2.one;
            labelRect.offsetMin = labelRect.offsetMax = Vector2.zero;
            label.font = TMPro.TMP_Settings.defaultFontAsset;
            label.fontSize = 29f;
            label.alignment = TMPro.TextAlignmentOptions.Center;
            label.color = Color.white;
            label.text = LocalizationManager.Text("КАСАТКА", "ORCA");
            label.raycastTarget = false;

            UnityEngine.UI.Image background = new GameObject("Background",
                typeof(RectTransform), typeof(UnityEngine.UI.Image))
                .GetComponent<UnityEngine.UI.Image>();
            background.transform.SetParent(panel, false);
            var backgroundRect = (RectTransform)background.transform;
            backgroundRect.anchorMin = new Vector2(0f, 0f);
            backgroundRect.anchorMax = new Vector2(1f, 0f);
            backgroundRect.pivot = new Vector2(0.5f, 0f);
            backgroundRect.sizeDelta = new Vector2(0f, 28f);
            background.color = new Color(0.04f, 0.1f, 0.15f, 0.95f);
            background.raycastTarget = false;

            UnityEngine.UI.Image fill = new GameObject("Fill", typeof(RectTransform),
                typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>();
            fill.transform.SetParent(backgroundRect, false);
            healthFill = (RectTransform)fill.transform;
            healthFill.anchorMin = Vector2.zero;
            healthFill.anchorMax = Vector2.one;
            healthFill.offsetMin = new Vector2(3f, 3f);
            healthFill.offsetMax = new Vector2(-3f, -3f);
            fill.color = new Color(0.1f, 0.65f, 0.84f);
            fill.raycastTarget = false;
        }
    }
}
