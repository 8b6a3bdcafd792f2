// Stand-in for UnityEngine.Animator and AnimatorStateInfo: a parameter store with a current state
// name, set by Play and by SetTrigger (a trigger enters the state of the same name). No clips run,
// so a state changes only through these calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [NonSerialized]
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        [NonSerialized]
        private string _state = "";

        public void SetBool(string name, bool value) => _parameters[name] = value;

        public bool GetBool(string name) => _parameters.TryGetValue(name, out var value) && value is bool b && b;

        public void SetFloat(string name, float value) => _parameters[name] = value;

        public void SetInteger(string name, int value) => _parameters[name] = value;

        public void SetTrigger(string name) => _state = name;

        public void Play(string stateName) => _state = stateName;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(_state);
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;

        internal AnimatorStateInfo(string name) => _name = name;

        public bool IsName(string name) => _name == name;
    }
}
