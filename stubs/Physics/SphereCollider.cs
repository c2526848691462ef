// Stand-in for Unity (not the engine): SphereCollider; its radius grows with the largest world scale axis.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Vector3 WorldCenter => transform.TransformPoint(center);

        internal override float Reach
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        internal override float Distance(Vector3 point) => (point - WorldCenter).magnitude - Reach;
    }
}
