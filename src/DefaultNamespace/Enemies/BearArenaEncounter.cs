/*
 * Watches for the player to come within a horizontal radius of this object, then calls Close on
 * both gates and waits until no listed bear is alive, then calls Open on both and stops checking.
 * Two one-way flags carry the state: started is set once on entry and completed makes every later
 * Update return at once. If no player was assigned, one is looked up from the scene each frame
 * until found.
 */
using UnityEngine;
using DefaultNamespace.Player;

namespace DefaultNamespace.Enemies
{
    /// <summary>
    /// Manages bear arena encounter with gates and completion.
    /// </summary>
    public sealed class BearArenaEncounter : MonoBehaviour
    {
        [SerializeField] private Transform player;
        /// <summary>
        /// Compared against the squared horizontal distance, so the default 40 tests against 1600.
        /// </summary>
        [SerializeField, Min(1f)] private float zoneRadius = 40f;
        [SerializeField] private BearEnemy[] bears;
        [SerializeField] private EncounterGate entranceGate;
        [SerializeField] private EncounterGate exitGate;

        private bool started;
        private bool completed;

        /// <summary>
        /// Initializes encounter with player and bears.
        /// </summary>
        public void Initialize(Transform target, BearEnemy[] spawnedBears)
        {
            player = target;
            bears = spawnedBears;
        }

        public void SetPlayer(Transform target)
        {
            player = target;
        }

        private void Update()
        {
            if (completed) return;
            if (!started)
            {
                if (player == null)
                {
                    var foundPlayer = FindAnyObjectByType<PlayerController>();
                    if (foundPlayer != null) player = foundPlayer.transform;
                }
                if (player == null) return;
                var delta = player.position - transform.position;
                // Height is dropped, so the zone is a vertical cylinder rather than a sphere.
                delta.y = 0f;
                if (delta.sqrMagnitude > zoneRadius * zoneRadius) return;
                started = true;
                entranceGate?.Close();
                exitGate?.Close();
            }
            // With a null or empty array the encounter never completes, and once started the gates
            // stay closed.
            if (bears == null || bears.Length == 0) return;
            // Any living bear keeps the encounter running; null entries count as defeated.
            foreach (var bear in bears) if (bear != null && bear.IsAlive) return;
            completed = true;
            entranceGate?.Open();
            exitGate?.Open();
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = new Color(0.9f, 0.6f, 0.1f);
            Gizmos.DrawWireSphere(transform.position, zoneRadius);
        }
    }
}
