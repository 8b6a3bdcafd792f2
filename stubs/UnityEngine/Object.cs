// Stand-in for UnityEngine.Object: the base of engine objects, with Unity's fake null after Destroy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string _name;

        internal bool IsDestroyed;

        public virtual string name
        {
            get => _name ?? GetType().Name;
            set => _name = value;
        }

        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>Alive objects compare unequal to null; destroyed ones compare equal, as in Unity.</summary>
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.IsDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            var aNull = !a;
            var bNull = !b;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
            {
                // Unlike Unity, this also works for a child: it marks the child's root and keeps
                // the whole hierarchy. Unity only logs a warning for a non-root object and keeps
                // nothing.
                go.transform.root.gameObject.KeptOnLoad = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Cloner.Instantiate(original, parent, null, null);

        /// <summary>
        /// instantiateInWorldSpace is ignored, so this acts like the overload without it. In Unity,
        /// true keeps the original's world position, and false places the copy relative to the
        /// parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            (T)Cloner.Instantiate(original, parent, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Instantiate(original, null, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Instantiate(original, parent, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        /// <summary>Components and objects of active scene objects only, as in Unity.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                found.AddRange(go.Components.Where(c => c && type.IsInstanceOfType(c)));
            }
            return found.ToArray();
        }

        /// <summary>Every object of the type, inactive and templates included; the array has the element type asked for.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var found = Engine.AllObjects()
                .SelectMany(go => go.Components.Cast<Object>().Prepend(go))
                .Where(o => o && type.IsInstanceOfType(o))
                .ToArray();
            var typed = Array.CreateInstance(type, found.Length);
            Array.Copy(found, typed, found.Length);
            return (Object[])typed;
        }
    }
}
