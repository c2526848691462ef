// Stand-in for Unity (not the engine): Matrix4x4, only carried by Transform.localToWorldMatrix and Gizmos.matrix.
namespace UnityEngine
{
    public struct Matrix4x4
    {
        // Kept as translation, rotation and scale; nothing multiplies it here.
        Vector3 translation, scale;
        Quaternion rotation;

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4 { translation = pos, rotation = q, scale = s };
    }
}
