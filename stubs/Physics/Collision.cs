// Stand-in for Unity (not the engine): Collision and ContactPoint, the argument of OnCollisionEnter (no rigidbodies here, so never sent).
namespace UnityEngine
{
    public class Collision
    {
        internal ContactPoint[] contacts = new ContactPoint[0];

        public Collider collider { get; internal set; }
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int index) => contacts[index];
    }

    public struct ContactPoint
    {
        public Vector3 normal { get; internal set; }
    }
}
