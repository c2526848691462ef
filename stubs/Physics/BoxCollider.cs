// Stand-in for Unity (not the engine): BoxCollider, a box turned with its object.
namespace UnityEngine
{
    /// <summary>
    /// A box measured by signed distance in its own rotated frame, sized by size times world scale.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        internal override float Reach => Vector3.Scale(size, transform.lossyScale).magnitude * 0.5f;

        internal override float Distance(Vector3 point)
        {
            var local = Quaternion.Inverse(transform.rotation) * (point - WorldCenter);
            var half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            var q = new Vector3(Mathf.Abs(local.x) - Mathf.Abs(half.x), Mathf.Abs(local.y) - Mathf.Abs(half.y), Mathf.Abs(local.z) - Mathf.Abs(half.z));
            var outside = new Vector3(Mathf.Max(q.x, 0f), Mathf.Max(q.y, 0f), Mathf.Max(q.z, 0f));
            return outside.magnitude + Mathf.Min(Mathf.Max(q.x, Mathf.Max(q.y, q.z)), 0f);
        }
    }
}
