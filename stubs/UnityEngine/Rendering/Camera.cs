// Stand-in for UnityEngine.Camera: its aspect and target texture; rendering draws nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Where Render draws; the screen when null.</summary>
        public RenderTexture targetTexture { get; set; }

        /// <summary>Width over height of the target, else of the screen.</summary>
        public float aspect =>
            targetTexture != null
                ? (float)targetTexture.width / targetTexture.height
                : (float)Screen.width / Screen.height;

        public void Render()
        {
        }
    }
}
