// Stand-in for Unity's message dispatch: methods called by name through reflection, private and
// `async void` ones included; an exception is logged and the caller goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly ConcurrentDictionary<(Type, string), MethodInfo> Cache =
            new ConcurrentDictionary<(Type, string), MethodInfo>();

        /// <summary>The most derived method of that name taking no or one argument.</summary>
        internal static MethodInfo Find(Type type, string name) =>
            Cache.GetOrAdd((type, name), key =>
            {
                for (var t = key.Item1; t != null && t != typeof(Component); t = t.BaseType)
                {
                    var m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == key.Item2 && x.GetParameters().Length <= 1);
                    if (m != null)
                    {
                        return m;
                    }
                }
                return null;
            });

        internal static void Call(Component target, string name)
        {
            var method = Find(target.GetType(), name);
            // A message method that declares a parameter is skipped here without a word, whereas
            // Unity reports a script error saying the method cannot take parameters.
            if (method == null || method.GetParameters().Length != 0)
            {
                return;
            }
            var result = Run(target, method, null);
            if (result is IEnumerator routine && target is MonoBehaviour mb)
            {
                mb.StartCoroutine(routine);
            }
        }

        internal static object Invoke(Component target, string name, object arg)
        {
            var method = Find(target.GetType(), name);
            if (method == null)
            {
                Debug.LogError($"{target.GetType().Name}: no method named '{name}'");
                return null;
            }
            return Run(target, method, method.GetParameters().Length == 1 ? new[] { arg } : null);
        }

        internal static void Send(GameObject go, string name, object arg, bool broadcast)
        {
            var targets = broadcast
                ? go.transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.Components)
                : go.Components;
            foreach (var c in targets.OfType<MonoBehaviour>().ToArray())
            {
                if (Find(c.GetType(), name) != null)
                {
                    Invoke(c, name, arg);
                }
            }
        }

        private static object Run(Component target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
