using DefaultNamespace.Player;
using UnityEngine;

namespace DefaultNamespace.Enemies
{
    /// <summary>
    /// The Examiner stays at his desk and, in turns, throws a burger (damage), throws cola (the
    /// seal gets sticky and slow) and, after a wind-up, slams the desk so its wave throws the seal
    /// back. A burger that lands while the cola still sticks deals extra damage.
    /// </summary>
    public sealed class ExaminerBoss : MonoBehaviour, IDamageable
    {
        private enum Attack { Burger, Cola, Slam }

        /// <summary>Two burgers around a cola, so a burger often lands on a sticky seal, then the slam.</summary>
        private static readonly Attack[] Turns = { Attack.Burger, Attack.Cola, Attack.Burger, Attack.Slam };

        [SerializeField, Min(1f)] private float maxHealth = 300f;
        [SerializeField, Min(0.1f)] private float throwRange = 25f;
        [SerializeField, Min(0.1f)] private float attackCooldown = 2.5f;
        [SerializeField, Min(0f)] private float burgerDamage = 18f;
        [SerializeField, Min(1f)] private float stickyBurgerMultiplier = 1.5f;
        [SerializeField, Range(0.1f, 1f)] private float colaSlow = 0.5f;
        /// <summary>Outlasts the 3.65 s from the cola's impact to the next burger's, so that burger lands sticky.</summary>
        [SerializeField, Min(0f)] private float colaDuration = 4f;
        [SerializeField, Min(0.1f)] private float slamRadius = 9f;
        [SerializeField, Min(0f)] private float slamDamage = 15f;
        [SerializeField, Min(0f)] private float slamKnockbackSpeed = 22f;
        [SerializeField, Min(0f)] private float slamKnockbackDuration = 0.5f;

        private PlayerController player;
        private PlayerHealth playerHealth;
        private ExaminerAnimationPlayer animationPlayer;
        private Collider[] hitboxes;
        private float currentHealth;
        private float nextAttackAt;
        private float attackHitAt;
        private float attackEndsAt;
        private float stickyUntil;
        private Attack attack;
        private bool attackPending;
        private bool attacking;
        private int turn;
        public bool IsAlive => currentHealth > 0f;
        public float CurrentHealth => currentHealth;
        public float MaxHealth => maxHealth;
        public float DeathAnimationDuration { get; private set; }
        public event System.Action<float, float> HealthChanged;
        public event System.Action Defeated;

        private void Awake()
        {
            currentHealth = maxHealth;
            animationPlayer = GetComponent<ExaminerAnimationPlayer>();
            if (animationPlayer == null) animationPlayer = gameObject.AddComponent<ExaminerAnimationPlayer>();
            hitboxes = GetComponentsInChildren<Collider>();
            if (hitboxes.Length == 0)
            {
                // As the orca's: a world radius of 2.5 whatever the model's scale.
                var body = gameObject.AddComponent<SphereCollider>();
                float scale = Mathf.Max(0.01f, transform.lossyScale.x);
                body.radius = 2.5f / scale;
                body.center = Vector3.up * (1.5f / scale);
                hitboxes = new Collider[] { body };
            }
        }

        public void Initialize(PlayerController target)
        {
            player = target;
            playerHealth = target != null ? target.GetComponent<PlayerHealth>() : null;
            // The first throw comes 2 s after the seal arrives.
            nextAttackAt = Time.time + 2f;
        }

        public void TakeDamage(float amount)
        {
            // Dead or harmless hits are ignored, so HealthChanged and Defeated fire once at death.
            if (!IsAlive || amount <= 0f) return;
            currentHealth = Mathf.Max(0f, currentHealth - amount);
            HealthChanged?.Invoke(currentHealth, maxHealth);
            if (IsAlive) return;

            attackPending = false;
            attacking = false;
            foreach (Collider body in hitboxes)
                if (body != null) body.enabled = false;
            float duration = animationPlayer.Play("DEATH");
            DeathAnimationDuration = duration;
            Defeated?.Invoke();
            // Lingers until the death clip has played, and at least 4 s.
            Destroy(gameObject, Mathf.Max(4f, duration + 0.5f));
        }

        private void Update()
        {
            if (!IsAlive || player == null || playerHealth == null || !playerHealth.IsAlive ||
                GamePauseMenu.IsPaused || GameResultScreen.IsVisible)
                return;

            if (attacking)
            {
                // Each attack lands once, at the end of its throw or wind-up.
                if (attackPending && Time.time >= attackHitAt)
                {
                    attackPending = false;
                    Land();
                }
                if (Time.time >= attackEndsAt)
                {
                    attacking = false;
                    animationPlayer.HoldIdle();
                }
                return;
            }

            if (Time.time >= nextAttackAt && HorizontalDistance() <= throwRange) BeginAttack();
        }

        private void BeginAttack()
        {
            attack = Turns[turn];
            turn = (turn + 1) % Turns.Length;
            attacking = true;
            attackPending = true;
            // The slam's longer delay is its wind-up, the seal's warning to get away or dash.
            float impactDelay = attack == Attack.Slam ? 1.2f : 0.8f;
            float duration = animationPlayer.Play(attack == Attack.Burger ? "BURGER" : attack == Attack.Cola ? "COLA" : "SLAM");
            attackHitAt = Time.time + impactDelay;
            attackEndsAt = Time.time + Mathf.Max(duration, impactDelay + 0.35f);
            nextAttackAt = attackEndsAt + attackCooldown;
        }

        private void Land()
        {
            float distance = HorizontalDistance();
            switch (attack)
            {
                case Attack.Burger:
                    // A throw lands only if the seal is still within reach; dashing is the seal's own dodge.
                    if (distance > throwRange) return;
                    playerHealth.TakeDamage(Time.time < stickyUntil ? burgerDamage * stickyBurgerMultiplier : burgerDamage);
                    break;
                case Attack.Cola:
                    if (distance > throwRange) return;
                    player.ApplySlow(colaSlow, colaDuration);
                    stickyUntil = Time.time + colaDuration;
                    break;
                case Attack.Slam:
                    if (distance > slamRadius) return;
                    playerHealth.TakeDamage(slamDamage);
                    player.ApplyKnockback(player.transform.position - transform.position, slamKnockbackSpeed, slamKnockbackDuration);
                    break;
            }
        }

        private float HorizontalDistance()
        {
            Vector3 toPlayer = player.transform.position - transform.position;
            toPlayer.y = 0f;
            return toPlayer.magnitude;
        }
    }
}
