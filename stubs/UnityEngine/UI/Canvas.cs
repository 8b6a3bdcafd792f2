// Stand-in for UnityEngine.Canvas and UnityEngine.CanvasGroup: the canvas camera, and a group's alpha and whether its children take clicks.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }
}
