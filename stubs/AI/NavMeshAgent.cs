// Stand-in for Unity (not the engine): NavMeshAgent, walks straight to its destination on the XZ plane and turns to face its way.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public int areaMask { get; set; } = NavMesh.AllAreas;
        // Degrees per second, Unity's default.
        float angularSpeed = 120f;

        [field: System.NonSerialized] public bool isStopped { get; set; }
        [System.NonSerialized] Vector3 destination;
        [System.NonSerialized] bool hasDestination;

        /// <summary>
        /// True whenever the agent is active and enabled, with no NavMesh check; in Unity it is
        /// true only while the agent is placed on a NavMesh.
        /// </summary>
        public bool isOnNavMesh => isActiveAndEnabled;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasDestination = true;
            return true;
        }

        public void ResetPath() => hasDestination = false;

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasDestination = false;
            return true;
        }

        void Update()
        {
            if (!hasDestination || isStopped) return;
            var offset = destination - transform.position;
            offset.y = 0f;
            float distance = offset.magnitude;
            if (distance <= stoppingDistance || distance < 1e-4f) return;
            var direction = offset / distance;
            transform.position += direction * Mathf.Min(speed * Time.deltaTime, distance);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(direction), angularSpeed * Time.deltaTime);
        }
    }
}
