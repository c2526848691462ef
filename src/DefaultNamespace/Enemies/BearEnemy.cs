/*
 * Runs a bear enemy as a state machine on a NavMeshAgent. Each Update picks between Idle, Roar,
 * Charge, Recover, Attack and Circle, and Enter applies the state's agent, animation and audio
 * setup. A static registry keyed by target lets at most three bears per target hold an attack
 * slot; a bear without one orbits the target until a slot frees. TakeDamage lowers health, raises
 * HealthChanged, which the health bar listens to, and at zero calls Die. Die releases the slot,
 * disables the agent and hitbox and destroys the object after a delay. The target comes from the
 * Inspector, SetTarget, or a PlayerController found at runtime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DefaultNamespace.Audio;
using DefaultNamespace.Player;

namespace DefaultNamespace.Enemies
{
    /// <summary>
    /// Brown bear for the summoned encounter: paced circling, a roar,
    /// directed charge, and close melee attacks. Movement/facing/attack state stays
    /// here; Animator only mirrors the current state using the configured state names.
    /// </summary>
    [RequireComponent(typeof(NavMeshAgent))]
    public sealed class BearEnemy : MonoBehaviour, IDamageable
    {
        /// <summary>
        /// TryClaimSlot refuses a bear once this many already hold a slot for the same target, so
        /// extra bears circle instead.
        /// </summary>
        private const int MaxSimultaneousAttackers = 3;

        /// <summary>
        /// Each set holds the bears allowed to roar, charge or attack that target; it is shared by
        /// all bears, and ReleaseSlot removes a key once its set is empty.
        /// </summary>
        static readonly Dictionary<Transform, HashSet<BearEnemy>> Attackers = new();

        /// <summary>
        /// Enter releases the slot on Idle, Circle and Dead; Recover keeps it until the bear moves
        /// on to Circle.
        /// </summary>
        enum State
        {
            Idle,
            Roar,
            Charge,
            Recover,
            Attack,
            Circle,
            Dead
        }

        [SerializeField] bool showWorldHealthBar = true;
        [Header("References")]
        [SerializeField] Transform player;
        [SerializeField] Animator animator;

        [Header("Detection")]
        [SerializeField, Min(0.1f)] float sightRadius = 18f;
        [SerializeField, Min(0f)] float eyeHeight = 1.5f;
        /// <summary>
        /// Seconds without sight after which a bear leaves combat for Idle, unless its charge is
        /// locked.
        /// </summary>
        [SerializeField, Min(0f)] float forgetAfter = 3f;
        /// <summary>
        /// The linecast in CanSeePlayer still counts as sight when the first hit is one of the
        /// target's own colliders.
        /// </summary>
        [SerializeField] LayerMask sightObstacles = ~0;

        [Header("Combat")]
        [SerializeField, Min(1f)] float maxHealth = 80f;
        [SerializeField, Min(0.1f)] float attackRange = 2.5f;
        [SerializeField, Min(0.1f)] float attackCooldown = 2.2f;
        [SerializeField, Min(0f)] float attackHitDelay = 0.7f;
        [SerializeField, Min(0f)] float chargeDamage = 20f;
        [SerializeField, Min(0f)] float damage = 15f;
        [SerializeField, Min(0f)] float roarDuration = 1.5f;
        [SerializeField, Min(0.1f)] float deathCleanupDelay = 3f;

        [Header("Movement")]
        [SerializeField, Min(0.1f)] float chargeSpeed = 9f;
        /// <summary>
        /// Within this distance a charge stops following the target and commits to the target's
        /// position at that moment.
        /// </summary>
        [SerializeField, Min(0.1f)] float chargeLockRange = 8f;
        [SerializeField, Min(0f)] float chargeRecoveryDuration = 0.8f;
        [SerializeField, Min(0.1f)] float circleSpeed = 4.2f;
        [SerializeField, Min(0.1f)] float circleRadius = 4f;
        /// <summary>
        /// Degrees per second; with a 4 unit radius, 55 degrees (about 0.96 rad) per second moves
        /// the orbit point about 3.8 units per second.
        /// </summary>
        [SerializeField, Min(0.1f)] float circleAngularSpeed = 55f;

        [Header("Animator state names")]
        [SerializeField] string idleState = "Idle";
        [SerializeField] string roarState = "Roar";
        [SerializeField] string chargeState = "Taran";
        [SerializeField] string attackState = "Hit";
        [SerializeField] string circleState = "Walk";
        [SerializeField] string deathState = "Death";

        NavMeshAgent agent;
        State state = State.Idle;
        /// <summary>
        /// Apart from orbitAngle, which is in degrees, these are Time.time timestamps compared
        /// against the current time.
        /// </summary>
        float stateUntil, lastSeenAt, nextAttackAt, hitAt, nextPathUpdate, nextTauntAt, orbitAngle;
        /// <summary>
        /// hitPending marks a swing whose damage is still waiting on attackHitDelay; chargeLocked
        /// marks a charge aimed at a fixed point.
        /// </summary>
        bool hitPending, chargeLocked;
        Vector3 chargeTarget;
        float chargeEndsAt, chargeImpactAt;
        float currentHealth;
        bool alerted;
        /// <summary>
        /// Either -1 or 1, chosen at random in Awake, so bears orbit in different directions.
        /// </summary>
        float orbitDirection;
        bool isBoss;

        public bool IsAlive => currentHealth > 0f;
        public float CurrentHealth => currentHealth;
        public float MaxHealth => maxHealth;
        /// <summary>
        /// Raised with (current, max) after every accepted hit, including the killing one.
        /// </summary>
        public event Action<float, float> HealthChanged;

        // Used by encounter controllers to start combat when the player revealed
        // the hidden target before the bear's own line of sight noticed him.
        public void SetTarget(Transform target, bool startAlerted = false)
        {
            // Slots are keyed by the old target, so the slot is released before the target is
            // replaced; otherwise the old set would keep this bear.
            ReleaseSlot();
            player = target;
            // When alerted is true, Update treats the target as seen every frame and skips the
            // line-of-sight check.
            alerted = startAlerted;
        }

        /// <summary>
        /// Unity calls this at the start of each play session, before scenes load, so slots left in
        /// the static registry by an earlier session are dropped.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetAttackers()
        {
            Attackers.Clear();
        }

        void Awake()
        {
            currentHealth = maxHealth;
            agent = GetComponent<NavMeshAgent>();
            if (animator == null) animator = GetComponentInChildren<Animator>();
            // Root motion is turned off so that only the NavMeshAgent moves the bear.
            if (animator != null) animator.applyRootMotion = false;
            isBoss = GetComponent<BearBossEncounter>() != null;
            // An existing SphereCollider is reused, but its settings are overwritten with this
            // solid hitbox.
            var hitbox = GetComponent<SphereCollider>();
            if (hitbox == null) hitbox = gameObject.AddComponent<SphereCollider>();
            hitbox.isTrigger = false;
            hitbox.center = Vector3.up * 0.55f;
            hitbox.radius = 0.5f;
            orbitDirection = UnityEngine.Random.value < 0.5f ? -1f : 1f;
            if (showWorldHealthBar && GetComponent<BearHealthBar>() == null) gameObject.AddComponent<BearHealthBar>();
        }

        public void TakeDamage(float amount)
        {
            // Dead bears and non-positive amounts are ignored, so no event is raised for them and
            // Die can run only once.
            if (!IsAlive || amount <= 0f) return;
            // Example: 80 health and a 100 damage hit give 0, raise (0, 80), then call Die.
            currentHealth = Mathf.Max(0f, currentHealth - amount);
            HealthChanged?.Invoke(currentHealth, maxHealth);
            if (IsAlive) AudioManager.Instance.PlayAt(AudioCue.BearHurt, transform.position);
            else Die();
        }

        void Die()
        {
            // The slot is released first, while player still points to the key it was stored
            // under.
            ReleaseSlot();
            state = State.Dead;
            hitPending = false;
            // ResetPath only works on an agent that is on the NavMesh, so it is guarded before
            // the agent is disabled.
            if (agent.isOnNavMesh) { agent.isStopped = true; agent.ResetPath(); }
            agent.enabled = false;
            var hitbox = GetComponent<SphereCollider>();
            if (hitbox != null) hitbox.enabled = false;
            Play(deathState);
            AudioManager.Instance.PlayAt(AudioCue.BearDeath, transform.position);
            // The delay leaves time for the death animation to play before the object goes.
            Destroy(gameObject, deathCleanupDelay);
        }

        void Start()
        {
            // A target handed in by SetTarget is kept.
            if (player == null) FindPlayer();
            // A bear spawned off the NavMesh snaps to the nearest NavMesh point within 5 units;
            // otherwise every agent call guarded by isOnNavMesh is skipped.
            if (!agent.isOnNavMesh && NavMesh.SamplePosition(transform.position, out var hit, 5f, agent.areaMask))
                agent.Warp(hit.position);
            // Idle may always be re-entered, so this runs its setup even though state already
            // starts as Idle.
            Enter(State.Idle);
        }

        void OnDisable()
        {
            // TryClaimSlot also purges disabled bears, but releasing here frees the slot at once.
            ReleaseSlot();
            hitPending = false;
        }

        // Sets the movement target for this frame. Attack damage happens here after
        // the configured windup, while Animator clips only show the attack.
        void Update()
        {
            if (!IsAlive) return;
            // Without a target, FindPlayer is retried at most once per second, and nextPathUpdate
            // doubles as that timer.
            if (player == null) { if (Time.time >= nextPathUpdate) { FindPlayer(); nextPathUpdate = Time.time + 1f; } return; }
            var target = player.GetComponent<IDamageable>();
            // A dead target sends the bear to Idle and stops all other logic.
            if (target != null && !target.IsAlive) { if (state != State.Idle) Enter(State.Idle); return; }

            bool seesPlayer = alerted || CanSeePlayer();
            if (seesPlayer) lastSeenAt = Time.time;
            // On first sight the taunt timer starts at 1.5 to 3 seconds. A free slot leads to
            // Roar, otherwise the bear circles.
            if (state == State.Idle) { if (seesPlayer) { nextTauntAt = Time.time + UnityEngine.Random.Range(1.5f, 3f); Enter(TryClaimSlot() ? State.Roar : State.Circle); } return; }

            // Taunts need sight, an active combat state and a target within 30 units, since 900 is
            // 30 squared.
            if (seesPlayer && Time.time >= nextTauntAt &&
                (state == State.Charge || state == State.Attack || state == State.Circle) &&
                (player.position - transform.position).sqrMagnitude <= 900f)
            {
                bool spoke = BearBattleDialogue.TryShow(this, isBoss);
                // A shown line waits 9 to 13 seconds before the next try; a refused one retries
                // after 1.5 to 2.5 seconds.
                nextTauntAt = Time.time + (spoke ? UnityEngine.Random.Range(9f, 13f) : UnityEngine.Random.Range(1.5f, 2.5f));
            }

            if (state == State.Roar)
            {
                FacePlayer();
                // A roar started by RoarForSummon holds no slot, so one is claimed here if free;
                // without one the bear circles.
                if (Time.time >= stateUntil) Enter(OwnsSlot() || TryClaimSlot() ? State.Charge : State.Circle);
                return;
            }
            // Roar has already returned above, so only the later states can fall back to Idle
            // here.
            if (!seesPlayer && !chargeLocked && Time.time - lastSeenAt > forgetAfter) { Enter(State.Idle); return; }

            if (state == State.Recover)
            {
                if (Time.time >= stateUntil) Enter(State.Circle);
                return;
            }

            // Only three bears may occupy close formations. Others keep moving.
            if (state == State.Circle)
            {
                // A circling bear that gains a slot roars again before it charges.
                if (TryClaimSlot()) Enter(State.Roar);
                else MoveAroundPlayer();
                return;
            }
            // An attacking bear whose slot has gone, for example through SetTarget, goes back to
            // circling.
            if (state == State.Attack && !OwnsSlot()) { Enter(State.Circle); return; }

            float distance = Vector3.Distance(transform.position, player.position);
            if (state == State.Charge)
            {
                if (!OwnsSlot()) { Enter(State.Circle); return; }
                // Lock example: at 6 units with chargeSpeed 9, the charge ends at the latest about
                // 0.67 + 1 = 1.67 seconds later.
                if (!chargeLocked && distance <= chargeLockRange)
                {
                    chargeLocked = true;
                    chargeTarget = player.position;
                    // Give the player time to see the fixed-target taran before harm.
                    chargeImpactAt = Time.time + 0.35f;
                    chargeEndsAt = Time.time + Vector3.Distance(transform.position, chargeTarget) / chargeSpeed + 1f;
                    // Resetting the throttle makes MoveTo send the new fixed destination this same
                    // frame.
                    nextPathUpdate = 0f;
                }
                MoveTo(chargeLocked ? chargeTarget : player.position, chargeSpeed);
                if (chargeLocked)
                {
                    // Only horizontal distance counts, so a height difference cannot stop the bear
                    // from arriving.
                    var remaining = chargeTarget - transform.position; remaining.y = 0f;
                    // Impact happens on arrival within 0.8 units (0.64 is 0.8 squared) or on
                    // timeout, but never earlier than 0.35 seconds after the lock.
                    if (Time.time >= chargeImpactAt && (remaining.sqrMagnitude <= 0.64f || Time.time >= chargeEndsAt))
                    {
                        // Charge damage needs the target within attackRange at impact.
                        // TryClaimSlot returns true when the bear already holds its slot, and a
                        // miss leads to Recover.
                        if (distance <= attackRange && TryClaimSlot())
                        {
                            if (target != null) target.TakeDamage(chargeDamage);
                            Enter(State.Attack);
                        }
                        else Enter(State.Recover);
                    }
                }
            }
            else
            {
                // Only the Attack state reaches this branch.
                FacePlayer();
                // The 0.5 margin stops flicker: with a 2.5 range, the bear only charges again
                // beyond 3.0 units.
                if (distance > attackRange + 0.5f) Enter(State.Charge);
                else
                {
                    // Damage lands attackHitDelay after the swing, and only if the target is still
                    // in range and visible; otherwise the swing misses.
                    if (hitPending && Time.time >= hitAt)
                    {
                        hitPending = false;
                        if (distance <= attackRange && CanSeePlayer() && target != null) target.TakeDamage(damage);
                    }
                    // A new swing starts once the last one has resolved and the cooldown has
                    // passed: with the defaults, a hit at 0.7 seconds and the next swing at 2.2
                    // seconds.
                    if (!hitPending && Time.time >= nextAttackAt)
                    {
                        Play(attackState);
                        AudioManager.Instance.PlayAt(AudioCue.BearSwing, transform.position);
                        hitPending = true; hitAt = Time.time + attackHitDelay;
                        nextAttackAt = Time.time + attackCooldown;
                    }
                }
            }
        }

        /// <summary>Starts the roar animation/audio and returns its length for the summon scene.</summary>
        public float RoarForSummon()
        {
            if (!IsAlive) return 0f;
            // restart replays the roar even if the bear is already roaring. No slot is claimed
            // here.
            Enter(State.Roar, true);
            return roarDuration;
        }

        void FindPlayer() // Runtime-spawned bears do not receive a Player reference from Inspector
        {
            var controller = FindAnyObjectByType<PlayerController>();
            if (controller != null) player = controller.transform;
        }

        bool CanSeePlayer()
        {
            var origin = transform.position + Vector3.up * eyeHeight;
            var target = player.position + Vector3.up * eyeHeight;
            // Comparing squared lengths avoids a square root.
            if ((target - origin).sqrMagnitude > sightRadius * sightRadius) return false;
            return !Physics.Linecast(origin, target, out var hit, sightObstacles, QueryTriggerInteraction.Ignore)
                   || hit.transform.IsChildOf(player);
        }

        void Enter(State next, bool restart = false)
        {
            // Entering the current state again does nothing unless restart is set, except for
            // Idle, which always reruns.
            if (state == next && next != State.Idle && !restart) return;
            if (next == State.Idle || next == State.Circle || next == State.Dead) ReleaseSlot();
            // Per-state flags are cleared so that a pending hit or a locked charge never carries
            // into another state.
            state = next; hitPending = false; chargeLocked = false; nextPathUpdate = 0f;
            // The stationary states halt the agent and clear its path; the moving states leave it
            // for MoveTo to restart.
            if (agent.isOnNavMesh) { agent.isStopped = next == State.Idle || next == State.Roar || next == State.Recover || next == State.Attack; if (agent.isStopped) agent.ResetPath(); }
            switch (next)
            {
                case State.Idle: Play(idleState); break;
                case State.Roar:
                    stateUntil = Time.time + roarDuration; Play(roarState);
                    AudioManager.Instance.PlayAt(AudioCue.BearRoar, transform.position); break;
                case State.Charge: Play(chargeState); break;
                case State.Recover:
                    stateUntil = Time.time + chargeRecoveryDuration; Play(idleState); break;
                case State.Circle:
                    // The orbit starts at the bear's current angle around the target, so circling
                    // begins without a jump.
                    var offset = transform.position - player.position; orbitAngle = Mathf.Atan2(offset.z, offset.x) * Mathf.Rad2Deg;
                    Play(circleState); break;
            }
        }

        void MoveAroundPlayer()
        {
            orbitAngle += orbitDirection * circleAngularSpeed * Time.deltaTime;
            float radians = orbitAngle * Mathf.Deg2Rad;
            var destination = player.position + new Vector3(Mathf.Cos(radians), 0f, Mathf.Sin(radians)) * circleRadius;
            MoveTo(destination, circleSpeed);
        }

        void MoveTo(Vector3 destination, float speed)
        {
            if (!agent.isOnNavMesh) return;
            agent.isStopped = false; agent.speed = speed;
            // An unlocked charge stops at 80% of attackRange, 2.0 with the defaults; a locked
            // charge or an orbit point is approached to within 0.15.
            agent.stoppingDistance = state == State.Charge && !chargeLocked ? attackRange * 0.8f : 0.15f;
            // Speed and stopping distance update every call, but path requests go out at most
            // every 0.15 seconds.
            if (Time.time < nextPathUpdate) return;
            nextPathUpdate = Time.time + 0.15f;
            // The destination is projected onto the NavMesh within 2 units. If no point is found,
            // the agent keeps its previous destination.
            if (NavMesh.SamplePosition(destination, out var hit, 2f, agent.areaMask)) agent.SetDestination(hit.position);
        }

        void FacePlayer()
        {
            var direction = player.position - transform.position; direction.y = 0f;
            if (direction.sqrMagnitude > 0.001f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(direction), 360f * Time.deltaTime);
        }

        void Play(string stateName)
        {
            if (animator == null || animator.runtimeAnimatorController == null || string.IsNullOrEmpty(stateName)) return;
            // Layer 0 states are hashed by full path, and HasState skips names missing from the
            // controller.
            int hash = Animator.StringToHash("Base Layer." + stateName);
            if (animator.HasState(0, hash)) animator.CrossFadeInFixedTime(hash, 0.1f);
        }

        bool TryClaimSlot()
        {
            if (player == null) return false;
            // Sets are created lazily per target.
            if (!Attackers.TryGetValue(player, out var bears)) Attackers[player] = bears = new HashSet<BearEnemy>();
            // Destroyed, dead or disabled bears are purged first, so a stale entry cannot block a
            // slot.
            bears.RemoveWhere(bear => bear == null || !bear.IsAlive || !bear.isActiveAndEnabled);
            // Claiming is idempotent, so a bear that already holds a slot always succeeds.
            if (bears.Contains(this)) return true;
            if (bears.Count >= MaxSimultaneousAttackers) return false;
            bears.Add(this);
            return true;
        }

        bool OwnsSlot() => player != null && Attackers.TryGetValue(player, out var bears) && bears.Contains(this);

        void ReleaseSlot()
        {
            if (player is null || !Attackers.TryGetValue(player, out var bears)) return;
            bears.Remove(this);
            // Empty sets are dropped so the registry does not keep old targets as keys.
            if (bears.Count == 0) Attackers.Remove(player);
        }
    }
}
