// Stand-in for UnityEngine.GL (the engine is not here): the low-level drawing calls; nothing is rendered, so they do nothing.
namespace UnityEngine
{
    public sealed class GL
    {
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix() { }
    }
}
