// Stand-in for UnityEngine.GameObject: components, a transform hierarchy and the active state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool _activeSelf = true;

        /// <summary>Kept by DontDestroyOnLoad: a scene load leaves it alive.</summary>
        internal bool KeptOnLoad;

        /// <summary>A prefab template outside the scene: it never runs and is only cloned.</summary>
        internal bool IsTemplate;

        /// <summary>Made by the engine for an empty serialized reference: it adds the components it is asked for.</summary>
        internal bool IsPlaceholder;

        /// <summary>Being cloned: no messages until its fields are copied.</summary>
        internal bool Building;

        /// <summary>The messages' view of the active state, last applied to the components.</summary>
        internal bool AppliedActive;

        public GameObject() : this(null)
        {
        }

        public GameObject(string name) : this(name, Array.Empty<Type>())
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name ?? "New Game Object";
            // Every object gets a RectTransform in this stub, unlike Unity, which gives objects
            // that are not UI a plain Transform.
            transform = new RectTransform();
            transform.Attach(this);
            Components.Add(transform);
            Engine.Track(this);
            foreach (var type in components)
            {
                AddComponent(type);
            }
            ApplyActive();
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is accepted here, while Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy =>
            !IsDestroyed && !Building && !TemplateRoot() && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        private bool TemplateRoot() => transform.root.gameObject.IsTemplate;

        public void SetActive(bool value)
        {
            if (_activeSelf == value || IsDestroyed)
            {
                return;
            }
            _activeSelf = value;
            ApplyActive();
        }

        /// <summary>Runs Awake, OnEnable or OnDisable where the active state in the hierarchy changed.</summary>
        internal void ApplyActive()
        {
            var active = activeInHierarchy;
            if (active != AppliedActive)
            {
                AppliedActive = active;
                if (active)
                {
                    foreach (var c in Components.ToArray())
                    {
                        c.OnObjectActivated();
                    }
                }
                else
                {
                    foreach (var c in Components.ToArray())
                    {
                        c.OnObjectDeactivated();
                    }
                }
            }
            foreach (var child in transform.Children.ToArray())
            {
                child.gameObject.ApplyActive();
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return transform;
            }
            foreach (var required in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (var r in required.Types)
                {
                    if (r != null && GetComponent(r) == null)
                    {
                        AddComponent(r);
                    }
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            Components.Add(component);
            if (AppliedActive)
            {
                component.OnObjectActivated();
            }
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            var found = Components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
            // A placeholder adds the missing component instead of giving null, which Unity's
            // GetComponent never does.
            if (found == null && IsPlaceholder && Placeholders.CanCreate(type))
            {
                found = AddComponent(type);
            }
            return found;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => Components.Where(c => c && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value = null) => Messages.Send(this, methodName, value, false);

        public void BroadcastMessage(string methodName, object parameter = null) => Messages.Send(this, methodName, parameter, true);

        /// <summary>
        /// A tag that is not defined just compares unequal here, unlike Unity, which logs an error
        /// for it.
        /// </summary>
        public bool CompareTag(string value) => tag == value;

        /// <summary>
        /// Names are matched whole, so a path with slashes finds nothing here, unlike Unity, which
        /// follows such a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.AllObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
    }
}
