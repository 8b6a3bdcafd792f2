// Host helper for the uGUI stand-in (not a Unity type): a person's click, toggle, typing and drag on the UI.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class Clicks
    {
        /// <summary>Presses the button if a person could: then pointer down, onClick and pointer click.</summary>
        public static bool Click(Button b)
        {
            if (!Reachable(b))
            {
                return false;
            }
            var data = Press(b.gameObject);
            b.onClick.Invoke();
            Send<IPointerClickHandler>(b.gameObject, h => h.OnPointerClick(data));
            return true;
        }

        /// <summary>Flips the toggle if a person could; the only toggle on in a group without allowSwitchOff stays on.</summary>
        public static bool Toggle(Toggle t)
        {
            if (!Reachable(t))
            {
                return false;
            }
            var data = Press(t.gameObject);
            t.isOn = !t.isOn;
            Send<IPointerClickHandler>(t.gameObject, h => h.OnPointerClick(data));
            return true;
        }

        /// <summary>Types the text into the field (onValueChanged while focused), then ends the edit (onEndEdit).</summary>
        public static bool Type(InputField f, string text)
        {
            if (!Reachable(f))
            {
                return false;
            }
            f.isFocused = true;
            f.text = text;
            f.isFocused = false;
            f.onEndEdit.Invoke(f.text);
            return true;
        }

        /// <summary>A finger's drag: one OnDrag a frame, the delta split over the frames, then OnEndDrag.</summary>
        public static bool Drag(GameObject target, Vector2 delta, int frames)
        {
            if (!target || !target.activeInHierarchy)
            {
                return false;
            }
            var data = new PointerEventData { delta = delta / frames };
            for (var i = 0; i < frames; i++)
            {
                Send<IDragHandler>(target, h => h.OnDrag(data));
                Engine.Step();
            }
            Send<IEndDragHandler>(target, h => h.OnEndDrag(data));
            return true;
        }

        /// <summary>Active, enabled, interactable, and no enabled CanvasGroup above it blocks input.</summary>
        private static bool Reachable(Selectable s)
        {
            if (!s || !s.gameObject.activeInHierarchy || !s.enabled || !s.interactable)
            {
                return false;
            }
            for (var t = s.transform; t != null; t = t.parent)
            {
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && (!g.interactable || !g.blocksRaycasts))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static PointerEventData Press(GameObject go)
        {
            var data = new PointerEventData();
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            return data;
        }

        private static void Send<T>(GameObject go, Action<T> call)
        {
            foreach (var handler in go.GetComponents<T>())
            {
                if (!(handler is Behaviour b) || b.enabled)
                {
                    call(handler);
                }
            }
        }
    }
}
