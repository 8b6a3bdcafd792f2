// Stand-in for uGUI's Toggle and ToggleGroup (UnityEngine.UI): isOn with its change event; turning one toggle of a group on turns the others off.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        private bool _isOn;
        private ToggleGroup _group;

        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        // A toggle cloned from a prefab joins its group, as the original had.
        private void Awake() => group = _group;

        public ToggleGroup group
        {
            get => _group;
            set
            {
                _group?.Toggles.Remove(this);
                _group = value;
                _group?.Toggles.Add(this);
            }
        }

        /// <summary>
        /// A change fires onValueChanged. Turning on turns the group's other toggles off first; the last
        /// toggle on in a group without allowSwitchOff stays on.
        /// </summary>
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                if (!value && _group && !_group.allowSwitchOff && !_group.Toggles.Any(t => t && t != this && t.isOn))
                {
                    return;
                }
                _isOn = value;
                if (value && _group)
                {
                    foreach (var other in _group.Toggles.ToArray())
                    {
                        if (other && other != this)
                        {
                            other.isOn = false;
                        }
                    }
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }
    }
}
