// Stand-in for Unity (not the engine): Collider, the base of every physics shape; shapes answer a signed distance.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // Signed distance from a world point to the shape's surface (negative inside).
        internal abstract float Distance(Vector3 point);

        // A world point inside the shape, and how far the shape reaches from it.
        internal abstract Vector3 WorldCenter { get; }
        internal abstract float Reach { get; }

        // Outward direction of the surface nearest to a world point.
        internal Vector3 Normal(Vector3 p)
        {
            const float e = 1e-3f;
            var n = new Vector3(
                Distance(p + new Vector3(e, 0f, 0f)) - Distance(p - new Vector3(e, 0f, 0f)),
                Distance(p + new Vector3(0f, e, 0f)) - Distance(p - new Vector3(0f, e, 0f)),
                Distance(p + new Vector3(0f, 0f, e)) - Distance(p - new Vector3(0f, 0f, e)));
            return n.sqrMagnitude > 1e-12f ? n.normalized : Vector3.up;
        }

        internal Vector3 ClosestPoint(Vector3 p) => p - Normal(p) * Distance(p);
    }
}
