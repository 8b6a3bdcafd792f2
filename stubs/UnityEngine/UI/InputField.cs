// Stand-in for uGUI's InputField (UnityEngine.UI): its text, limited to characterLimit, with the change and end-of-edit events.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard
        }

        private string _text = "";

        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        /// <summary>0 means no limit.</summary>
        public int characterLimit { get; set; }

        public ContentType contentType { get; set; }

        /// <summary>True while someone types into the field (see Clicks.Type).</summary>
        public bool isFocused { get; internal set; }

        /// <summary>Cut to characterLimit; a change fires onValueChanged.</summary>
        public string text
        {
            get => _text;
            set
            {
                var v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit)
                {
                    v = v.Substring(0, characterLimit);
                }
                if (v == _text)
                {
                    return;
                }
                _text = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
