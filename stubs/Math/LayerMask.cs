// Stand-in for Unity (not the engine): LayerMask, a bit per layer; every collider here is on layer 0.
namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }
}
