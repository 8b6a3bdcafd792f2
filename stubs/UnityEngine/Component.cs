// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the messages Unity sends
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// On first activation, Component calls Placeholders.Fill and sends Awake once; then, if
    /// enabled, it calls Engine.Enabled and sends OnEnable. Deactivation or disabling sends
    /// OnDisable and calls Engine.Disabled, and only deactivation also stops coroutines, as in
    /// Unity. MonoBehaviour coroutines run their first step inside StartCoroutine.
    /// </summary>
    public class Component : Object
    {
        private GameObject _gameObject;

        internal bool Awoken;
        internal bool Started;

        /// <summary>Enabled and on an active object: receives Update and the other frame messages.</summary>
        internal bool Running;

        internal void Attach(GameObject owner) => _gameObject = owner;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject.transform;

        public override string name
        {
            get => _gameObject.name;
            set => _gameObject.name = value;
        }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        internal virtual bool IsEnabledSelf => true;

        internal void OnObjectActivated()
        {
            if (!Awoken)
            {
                Awoken = true;
                Placeholders.Fill(this);
                Messages.Call(this, "Awake");
                if (IsDestroyed || !gameObject.AppliedActive)
                {
                    return;
                }
            }
            if (IsEnabledSelf && !Running)
            {
                Running = true;
                Engine.Enabled(this);
                Messages.Call(this, "OnEnable");
            }
        }

        internal void OnObjectDeactivated()
        {
            if (Running)
            {
                Running = false;
                Engine.Disabled(this);
                (this as MonoBehaviour)?.StopAllCoroutines();
                Messages.Call(this, "OnDisable");
            }
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public Component[] GetComponents(Type type) => _gameObject.GetComponents<Component>().Where(type.IsInstanceOfType).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value = null) => _gameObject.SendMessage(methodName, value);

        public void BroadcastMessage(string methodName, object parameter = null) => _gameObject.BroadcastMessage(methodName, parameter);

        public bool CompareTag(string value) => _gameObject.CompareTag(value);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        internal override bool IsEnabledSelf => _enabled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (!gameObject.AppliedActive)
                {
                    return;
                }
                if (value)
                {
                    OnObjectActivated();
                }
                else if (Running)
                {
                    Running = false;
                    Engine.Disabled(this);
                    Messages.Call(this, "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = (IEnumerator)Messages.Invoke(this, methodName, value);
            return StartCoroutine(routine, methodName);
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine, methodName);
            Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        public void StopCoroutine(IEnumerator routine) => Coroutines.Find(c => c.Routine == routine)?.Stop();

        public void StopCoroutine(string methodName)
        {
            foreach (var c in Coroutines.ToArray())
            {
                if (c.MethodName == methodName)
                {
                    c.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Coroutines.ToArray())
            {
                c.Stop();
            }
        }
    }
}
