// Stand-in for Unity UI Extensions' gradient effect (UnityEngine.UI.Extensions.Gradient): type only.
namespace UnityEngine.UI.Extensions
{
    public class Gradient : MonoBehaviour
    {
        public Color Vertex1 { get; set; }
        public Color Vertex2 { get; set; }
    }
}
