// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat and RenderTexture: sized images with
// no pixels; reading into a texture and rendering into one change nothing visible.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture : Object
    {
        internal Texture()
        {
        }

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }

        public int height { get; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
        }

        /// <summary>There are no pixels to copy from the active render texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
        }

        /// <summary>Where rendering and ReadPixels would go; Graphics sets it too.</summary>
        public static RenderTexture active { get; set; }

        static RenderTexture()
        {
            Engine.Resetting += () => active = null;
        }

        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);

        public static void ReleaseTemporary(RenderTexture temp) => Destroy(temp);
    }
}
