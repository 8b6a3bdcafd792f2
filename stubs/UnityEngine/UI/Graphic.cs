// Stand-in for uGUI's Graphic, Text and Image (UnityEngine.UI) and UnityEngine.TextAnchor: what they show, as plain data.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        LowerCenter
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        private string _text = "";

        public string text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; }

        /// <summary>A plain estimate: half the font size per character.</summary>
        public float preferredWidth => _text.Length * fontSize * 0.5f;
    }

    public class Image : Graphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp(value, 0f, 1f);
        }

        /// <summary>An image standing for a prefab's shows blank art, as missing art would.</summary>
        private void Awake()
        {
            if (gameObject.IsPlaceholder && sprite == null)
            {
                sprite = new Sprite();
            }
        }
    }
}
