// Stand-in for UnityEngine.Graphics and GL: the render target moves as in Unity, nothing is drawn.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;

        /// <summary>Leaves dest as the active target, as Unity does; no pixels are copied.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) => RenderTexture.active = dest;
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }
    }
}
