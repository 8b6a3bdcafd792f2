// Stand-in for Advanced FPS Counter (CodeStage.AdvancedFPSCounter.AFPSCounter): type only.
namespace CodeStage.AdvancedFPSCounter
{
    public class AFPSCounter : UnityEngine.MonoBehaviour
    {
        public float ScaleFactor { get; set; }
    }
}
