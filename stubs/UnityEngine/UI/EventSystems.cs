// Stand-in for UnityEngine.EventSystems: the pointer and drag handler interfaces and the event data they receive.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        /// <summary>Pointer movement since the last drag event, in pixels.</summary>
        public Vector2 delta { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
