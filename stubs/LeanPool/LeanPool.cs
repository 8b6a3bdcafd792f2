// Stand-in for Lean Pool (Lean.Pool.LeanPool): per prefab a stack of despawned clones, kept inactive under a hidden root that survives scene loads.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Pool
{
    public static class LeanPool
    {
        private static readonly Dictionary<GameObject, Stack<GameObject>> Despawned = new Dictionary<GameObject, Stack<GameObject>>();
        private static readonly Dictionary<GameObject, GameObject> PrefabOf = new Dictionary<GameObject, GameObject>();
        private static GameObject _root;

        static LeanPool()
        {
            Engine.Resetting += Clear;
        }

        /// <summary>Reuses a despawned clone of the prefab (re-parented, placed and activated) or instantiates a new one.</summary>
        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            if (Despawned.TryGetValue(prefab, out var stack))
            {
                while (stack.Count > 0)
                {
                    var clone = stack.Pop();
                    if (!clone)
                    {
                        continue;
                    }
                    clone.transform.SetParent(parent, false);
                    clone.transform.position = position;
                    clone.transform.rotation = rotation;
                    clone.SetActive(true);
                    return clone;
                }
            }
            var created = Object.Instantiate(prefab, position, rotation, parent);
            PrefabOf[created] = prefab;
            created.SetActive(true);
            return created;
        }

        public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation, Transform parent = null) where T : Component
        {
            return Spawn(prefab.gameObject, position, rotation, parent).GetComponent<T>();
        }

        public static void Despawn(Component clone, float delay = 0f)
        {
            if (clone)
            {
                Despawn(clone.gameObject, delay);
            }
        }

        /// <summary>
        /// Deactivates the clone (its OnDisable runs) and keeps it for the next Spawn of its prefab; with a delay, later on the
        /// engine's clock. An object that no pool spawned is destroyed instead.
        /// </summary>
        public static void Despawn(GameObject clone, float delay = 0f)
        {
            if (!clone)
            {
                return;
            }
            if (delay > 0f)
            {
                Engine.After(delay, () => Despawn(clone));
                return;
            }
            if (!PrefabOf.TryGetValue(clone, out var prefab))
            {
                Debug.LogWarning($"LeanPool: {clone.name} was not spawned from a pool, so it is destroyed.");
                Object.Destroy(clone);
                return;
            }
            if (!Despawned.TryGetValue(prefab, out var stack))
            {
                stack = new Stack<GameObject>();
                Despawned[prefab] = stack;
            }
            if (stack.Contains(clone))
            {
                return;
            }
            if (!_root)
            {
                _root = new GameObject("LeanPool");
                Object.DontDestroyOnLoad(_root);
            }
            clone.SetActive(false);
            clone.transform.SetParent(_root.transform, false);
            stack.Push(clone);
        }

        private static void Clear()
        {
            Despawned.Clear();
            PrefabOf.Clear();
            _root = null;
        }
    }
}
