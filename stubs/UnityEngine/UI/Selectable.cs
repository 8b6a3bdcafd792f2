// Stand-in for uGUI's Selectable, Button and Slider (UnityEngine.UI): interactable state and the button's click event.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        private Image _image;

        public bool interactable { get; set; } = true;

        /// <summary>The Image on the same object, as a Button or Toggle made in the editor carries one.</summary>
        public Image image
        {
            get
            {
                if (!_image)
                {
                    _image = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
                }
                return _image;
            }
            set => _image = value;
        }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        private float _value;

        /// <summary>Kept between the default bounds 0 and 1.</summary>
        public float value
        {
            get => _value;
            set => _value = Mathf.Clamp(value, 0f, 1f);
        }
    }
}
