// Stand-in for Unity (not the engine): Matrix4x4, only carried by Transform.localToWorldMatrix and Gizmos.matrix.
namespace UnityEngine
{
    /// <summary>Holds nothing: Gizmos, its only reader, draws nothing here.</summary>
    public struct Matrix4x4
    {
    }
}
