// Stand-in for Unity (not the engine): Physics queries over the scene's colliders, and trigger messages each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { Ignore, Collide }

    public static class Physics
    {
        // Trigger pairs that overlapped last frame.
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // Every collider is on layer 0; triggers answer unless ignored.
        static List<Collider> Colliders(int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            (layerMask & 1) == 0 ? new List<Collider>() :
            Engine.FindAll<Collider>().FindAll(c => c.enabled && !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore));

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            bool found = false;
            float length = (end - start).magnitude;
            if (length <= 0f) return false;
            foreach (var hit in Cast(start, (end - start) / length, length, layerMask, queryTriggerInteraction))
                if (!found || hit.distance < hitInfo.distance) { hitInfo = hit; found = true; }
            return found;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Cast(origin, direction.normalized, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Colliders(layerMask, queryTriggerInteraction).FindAll(c => Touches(c, point0, point1, radius, out _, out _)).ToArray();

        // One hit per collider the ray enters; a ray that starts inside a collider does not hit it.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0f) return hits;
            foreach (var collider in Colliders(layerMask, queryTriggerInteraction))
            {
                float startDistance = collider.Distance(origin);
                if (startDistance <= 0f || startDistance > maxDistance) continue;
                // Sphere tracing: the signed distance is always a safe step.
                float t = 0f;
                for (int i = 0; i < 256 && t <= maxDistance; i++)
                {
                    var point = origin + direction * t;
                    float d = collider.Distance(point);
                    if (d < 1e-4f)
                    {
                        hits.Add(new RaycastHit { collider = collider, point = point, distance = t });
                        break;
                    }
                    t += d;
                }
            }
            return hits;
        }

        // Whether a capsule (segment a-b, radius) overlaps a collider; the least signed distance from the
        // collider to the segment, and the segment's point where it is reached.
        internal static bool Touches(Collider collider, Vector3 a, Vector3 b, float radius, out float distance, out Vector3 nearest)
        {
            // A distance changes no faster than the point moves, so a far midpoint rules the segment out.
            nearest = (a + b) * 0.5f;
            distance = collider.Distance(nearest);
            if (distance - (b - a).magnitude * 0.5f > radius) return false;
            float lo = 0f, hi = 1f;
            // The distance is convex along the segment (convex shapes), so a ternary search finds its least value.
            if ((b - a).sqrMagnitude > 1e-12f)
                for (int i = 0; i < 40; i++)
                {
                    float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                    if (collider.Distance(a + (b - a) * m1) < collider.Distance(a + (b - a) * m2)) hi = m2; else lo = m1;
                }
            nearest = a + (b - a) * ((lo + hi) * 0.5f);
            distance = collider.Distance(nearest);
            return distance <= radius;
        }

        // Two convex shapes overlap when alternating closest points meet inside both.
        static bool Overlaps(Collider a, Collider b)
        {
            var p = a.WorldCenter;
            if (b.Distance(p) > a.Reach) return false;
            for (int i = 0; i < 32; i++)
            {
                if (b.Distance(p) <= 1e-4f) return true;
                var q = b.ClosestPoint(p);
                if (a.Distance(q) <= 1e-4f) return true;
                var next = a.ClosestPoint(q);
                if ((next - p).sqrMagnitude < 1e-10f) return false;
                p = next;
            }
            return false;
        }

        // Sends OnTriggerEnter (first frame) or OnTriggerStay (later frames) to both sides of every
        // overlapping pair of a trigger and another object's collider.
        internal static void FrameUpdate()
        {
            var all = Engine.FindAll<Collider>().FindAll(c => c.enabled);
            var pairs = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlaps(a, b)) pairs.Add((a, b));
                }
            var previous = touching;
            touching = new HashSet<(Collider, Collider)>(pairs);
            foreach (var (a, b) in pairs)
            {
                string message = previous.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                Engine.Send(a.gameObject, message, b);
                Engine.Send(b.gameObject, message, a);
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }
}
