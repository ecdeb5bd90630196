// Stand-in for Unity's immediate drawing (Graphics, GL): the engine draws nothing, so these do nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }

    public static class GL
    {
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
}
