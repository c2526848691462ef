// Stand-in for Unity (not the engine): Collision and ContactPoint, the argument of OnCollisionEnter (no rigidbodies here, so never sent).
namespace UnityEngine
{
    public class Collision
    {
        public Collider collider { get; }
        public int contactCount => 0;
        public ContactPoint GetContact(int index) => throw new System.IndexOutOfRangeException();
    }

    public struct ContactPoint
    {
        public Vector3 normal { get; }
    }
}
