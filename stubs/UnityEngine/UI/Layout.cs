// Stand-in for uGUI's layout components (UnityEngine.UI): GridLayoutGroup, LayoutElement, CanvasScaler, as plain settings (no layout is computed).
namespace UnityEngine.UI
{
    public class GridLayoutGroup : MonoBehaviour
    {
        public int constraintCount { get; set; } = 2;

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
    }

    public class LayoutElement : MonoBehaviour
    {
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}
