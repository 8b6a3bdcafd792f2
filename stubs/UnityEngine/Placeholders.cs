// Stand-in for what a scene or prefab would have filled in (not a Unity type): before Awake, each
// empty serialized reference gets a blank placeholder, and Instantiate clones serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialized
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(Flags | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
            && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null;

        /// <summary>Whether Unity keeps a value of the type: plain values, strings, objects, lists and [Serializable] classes.</summary>
        internal static bool IsStored(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || ListElement(t) != null || t.IsDefined(typeof(SerializableAttribute), false);

        internal static Type ListElement(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
    }

    internal static class Placeholders
    {
        internal static bool CanCreate(Type type) =>
            typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface;

        /// <summary>Fills the component's empty serialized references, as the scene would have.</summary>
        internal static void Fill(Component component)
        {
            if (component.GetType().Assembly == typeof(Component).Assembly && !(component is MonoBehaviour))
            {
                return;
            }
            FillObject(component, component.gameObject, 0);
        }

        /// <summary>Fills a data asset read from a file: its object references can only be blank assets or prefabs.</summary>
        internal static void FillAsset(Object asset) => FillObject(asset, null, 0);

        private static void FillObject(object target, GameObject owner, int depth)
        {
            foreach (var field in Serialized.Fields(target.GetType()))
            {
                if (field.GetValue(target) is object current && !(current is Object o && !o))
                {
                    // Nesting is followed only four levels deep here, whereas Unity's serializer
                    // stops at a depth of ten.
                    if (Serialized.IsSerializableClass(field.FieldType) && depth < 4)
                    {
                        FillObject(current, owner, depth + 1);
                    }
                    else if (current is IList list && Serialized.ListElement(field.FieldType) is Type element)
                    {
                        FillElements(list, element, field.Name, owner, depth);
                    }
                    continue;
                }
                var value = Create(field.FieldType, field.Name, owner, depth);
                if (value != null)
                {
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>Empty entries of a list get blank objects; serializable entries are filled in turn.</summary>
        private static void FillElements(IList list, Type element, string fieldName, GameObject owner, int depth)
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (list[i] is object item && !(item is Object o && !o))
                {
                    if (Serialized.IsSerializableClass(element) && depth < 4)
                    {
                        FillObject(item, owner, depth + 1);
                    }
                }
                else if (typeof(Object).IsAssignableFrom(element) && Create(element, fieldName, owner, depth) is object blank)
                {
                    list[i] = blank;
                }
            }
        }

        /// <summary>
        /// Unity leaves an unassigned object reference null. This stub fills it instead: a
        /// GameObject field gets a blank child, a component field gets a matching component from
        /// the owner or one of its parents (or else a blank child carrying that type), and an asset
        /// field gets a new blank asset.
        /// </summary>
        private static object Create(Type type, string fieldName, GameObject owner, int depth)
        {
            if (type == typeof(string))
            {
                return "";
            }
            var element = Serialized.ListElement(type);
            if (element != null)
            {
                return type.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(type);
            }
            if (type == typeof(GameObject))
            {
                return Child(owner, fieldName, null).gameObject;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (!CanCreate(type))
                {
                    return null;
                }
                for (var t = typeof(Transform).IsAssignableFrom(type) ? null : owner?.transform; t != null; t = t.parent)
                {
                    var existing = t.gameObject.Components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
                    if (existing != null)
                    {
                        return existing;
                    }
                }
                return Child(owner, fieldName, type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var asset = ScriptableObject.CreateInstance(type);
                FillObject(asset, owner, depth + 1);
                return asset;
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = fieldName;
                return asset;
            }
            if (Serialized.IsSerializableClass(type) && depth < 4)
            {
                var value = Activator.CreateInstance(type);
                FillObject(value, owner, depth + 1);
                return value;
            }
            return null;
        }

        /// <summary>A blank child carrying the type; a field named like a prefab gets a template outside the scene.</summary>
        private static Component Child(GameObject owner, string fieldName, Type type)
        {
            var name = fieldName.TrimStart('_');
            var go = new GameObject(name) { IsPlaceholder = true };
            if (owner == null || fieldName.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase) || fieldName.EndsWith("Prefabs", StringComparison.OrdinalIgnoreCase))
            {
                go.IsTemplate = true;
                go.ApplyActive();
            }
            else
            {
                go.transform.SetParent(owner.transform, false);
            }
            return type == null ? go.transform : go.AddComponent(type);
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)CloneAsset(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var sourceRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(sourceRoot, map);
            root.name = sourceRoot.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    CopyFields(source, pair.Value, map);
                }
            }
            // A prefab's references are all there once it is loaded, whether its objects are active or not.
            foreach (var component in map.Values.OfType<Component>().ToArray())
            {
                // Unlike Unity, which keeps an unset reference on a clone null, this stub gives
                // each empty serialized reference a placeholder once the fields are copied.
                Placeholders.Fill(component);
            }
            if (parent != null)
            {
                root.transform.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                root.transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                root.transform.rotation = rotation.Value;
            }
            foreach (var go in map.Values.OfType<GameObject>())
            {
                go.Building = false;
            }
            root.ApplyActive();
            return original is GameObject ? root : map[original];
        }

        private static object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            // Copies every instance field, private and non-serialized ones included, and assigns
            // reference-typed values as they are, so lists and class instances are shared with the
            // original. Unity's Instantiate of an asset copies only serialized data and duplicates
            // lists and serializable classes.
            foreach (var f in original.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.Name != nameof(Object.IsDestroyed))
                {
                    f.SetValue(copy, f.GetValue(original));
                }
            }
            return copy;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name)
            {
                Building = true,
                IsPlaceholder = source.IsPlaceholder,
                layer = source.layer,
                tag = source.tag,
                AppliedActive = false
            };
            go.SetActive(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            var st = (RectTransform)source.transform;
            var rt = (RectTransform)go.transform;
            rt.localPosition = st.localPosition;
            rt.localRotation = st.localRotation;
            rt.localScale = st.localScale;
            rt.anchoredPosition = st.anchoredPosition;
            rt.sizeDelta = st.sizeDelta;
            rt.anchorMin = st.anchorMin;
            rt.anchorMax = st.anchorMax;
            rt.pivot = st.pivot;
            foreach (var c in source.Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var copy = go.AddComponent(c.GetType());
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabled = b.enabled;
                }
                map[c] = copy;
            }
            foreach (var child in source.transform.Children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            // A field of a type Unity doesn't serialize (a command, an interface) keeps the clone's own initial value.
            foreach (var f in Serialized.Fields(source.GetType()).Where(f => Serialized.IsStored(f.FieldType)))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map));
            }
            if (source is Component || source.GetType().Assembly == typeof(Component).Assembly)
            {
                CopyStandInState(source, target, map);
            }
        }

        /// <summary>A stand-in component's or value's (a reactive property's, a curve's) own state: its values and object references, not its events.</summary>
        private static void CopyStandInState(object source, object target, Dictionary<Object, Object> map)
        {
            for (var t = source.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                if (t.Assembly != typeof(Component).Assembly || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
                {
                    continue;
                }
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && (f.FieldType.IsValueType || f.FieldType == typeof(string) || f.FieldType.IsArray || typeof(Object).IsAssignableFrom(f.FieldType)))
                    {
                        f.SetValue(target, CopyValue(f.GetValue(source), map));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                {
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return copy;
                }
                case IList list when Serialized.ListElement(value.GetType()) != null:
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        copy.Add(CopyValue(item, map));
                    }
                    return copy;
                }
            }
            if (Serialized.IsSerializableClass(value.GetType()))
            {
                var copy = Activator.CreateInstance(value.GetType());
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
