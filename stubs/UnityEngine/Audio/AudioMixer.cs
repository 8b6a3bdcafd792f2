// Stand-in for UnityEngine.Audio.AudioMixer: exposed parameters stored by name.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private Dictionary<string, float> _values = new Dictionary<string, float>();

        internal AudioMixer()
        {
        }

        public bool SetFloat(string name, float value)
        {
            // Replaced, never changed in place, so a shallow copy of the mixer never shares changes.
            _values = new Dictionary<string, float>(_values) { [name] = value };
            return true;
        }

        /// <summary>False for a parameter never set.</summary>
        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}
