// Stand-in for Unity (not the engine): CharacterController, an upright capsule moved by Move that stops at solid colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class CharacterController : Collider
    {
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }

        // Whether the last Move ended standing on something solid.
        [field: System.NonSerialized] public bool isGrounded { get; private set; }

        internal override Vector3 WorldCenter => Segment(transform.position, out _, out _);
        internal override float Reach => Mathf.Max(height * Mathf.Abs(transform.lossyScale.y) * 0.5f, WorldRadius);

        internal override float Distance(Vector3 point)
        {
            var c = Segment(transform.position, out var a, out var b);
            var d = point - c;
            d.y -= Mathf.Clamp(d.y, a.y - c.y, b.y - c.y);
            return d.magnitude - WorldRadius;
        }

        float WorldRadius
        {
            get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z)); }
        }

        // The capsule's core segment a (bottom) to b (top) and its centre, for the object at position.
        Vector3 Segment(Vector3 position, out Vector3 a, out Vector3 b)
        {
            var c = position + Vector3.Scale(center, transform.lossyScale);
            float half = Mathf.Max(0f, height * Mathf.Abs(transform.lossyScale.y) * 0.5f - WorldRadius);
            a = c - Vector3.up * half;
            b = c + Vector3.up * half;
            return c;
        }

        // Moves in short steps; after each, pushes the capsule out of every solid collider it overlaps.
        public void Move(Vector3 motion)
        {
            // Move returns nothing in this stub, unlike Unity's, which returns CollisionFlags.
            if (!enabled || !gameObject.activeInHierarchy) return;
            var solids = Engine.FindAll<Collider>().FindAll(c => c.enabled && !c.isTrigger && !c.transform.IsChildOf(transform));
            float r = WorldRadius;
            int steps = System.Math.Clamp((int)System.MathF.Ceiling(motion.magnitude / System.MathF.Max(0.05f, r * 0.5f)), 1, 100);
            var position = transform.position;
            bool grounded = false;
            var hits = new List<ControllerColliderHit>();
            for (int step = 0; step < steps; step++)
            {
                position += motion / steps;
                for (int pass = 0; pass < 4; pass++)
                {
                    bool pushed = false;
                    foreach (var solid in solids)
                    {
                        Segment(position, out var a, out var b);
                        if (!Physics.Touches(solid, a, b, r, out float distance, out var nearest)) continue;
                        var normal = solid.Normal(nearest);
                        position += normal * (r - distance);
                        pushed = true;
                        grounded |= normal.y > 0.5f;
                        hits.RemoveAll(h => h.collider == solid);
                        hits.Add(new ControllerColliderHit(solid, normal));
                    }
                    if (!pushed) break;
                }
            }
            transform.position = position;
            isGrounded = grounded;
            foreach (var hit in hits) Engine.Send(gameObject, "OnControllerColliderHit", hit);
        }
    }

    public class ControllerColliderHit
    {
        internal ControllerColliderHit(Collider collider, Vector3 normal) { this.collider = collider; this.normal = normal; }

        public Collider collider { get; }
        public Vector3 normal { get; }
    }
}
