// Stand-in for uGUI's ScrollRect (UnityEngine.UI): the content holder and the horizontal scroll position with its change event.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        private RectTransform _content;
        private float _horizontal;

        public UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();

        /// <summary>The object the scrolled items go under; a child named Content unless set, as a scroll view made in the editor has.</summary>
        public RectTransform content
        {
            get
            {
                if (!_content)
                {
                    var go = new GameObject("Content");
                    go.transform.SetParent(transform, false);
                    _content = (RectTransform)go.transform;
                }
                return _content;
            }
            set => _content = value;
        }

        /// <summary>0 is the left end, 1 the right end; a change fires onValueChanged.</summary>
        public float horizontalNormalizedPosition
        {
            get => _horizontal;
            set
            {
                if (value == _horizontal)
                {
                    return;
                }
                _horizontal = value;
                onValueChanged.Invoke(new Vector2(value, 0f));
            }
        }
    }
}
