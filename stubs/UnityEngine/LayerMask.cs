// Stand-in for the Unity engine (UnityEngine): layer masks, one bit a layer.
namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
        public static implicit operator int(LayerMask mask) { return mask.value; }
    }
}
