/*
 * Small helpers: counted and indexed loops, pair visits, first, last and random picks from lists,
 * ground-plane vector views, and frame and second conversions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common
{
    public static class Extensions
    {
        /// <summary>Calls the action with 0 .. n-1; nothing for n below 1.</summary>
        public static void Every(this int count, Action<int> action)
        {
            // A count of 0 or below skips the loop.
            for (var i = 0; i < count; i++)
            {
                action(i);
            }
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        public static void For<T>(this IList<T> items, Action<T, int> action)
        {
            for (var i = 0; i < items.Count; i++)
            {
                action(items[i], i);
            }
        }

        /// <summary>Calls the action once for each unordered pair.</summary>
        public static void ForEachPair<T>(this IList<T> items, Action<T, T> action)
        {
            for (var i = 0; i < items.Count; i++)
            {
                // Starting at i + 1 skips self-pairs and repeats: 4 items give 6 calls.
                for (var j = i + 1; j < items.Count; j++)
                {
                    action(items[i], items[j]);
                }
            }
        }

        /// <summary>
        /// An empty list throws here, as it does in GetLast.
        /// </summary>
        public static T GetFirst<T>(this IList<T> items) => items[0];

        public static T GetLast<T>(this IList<T> items) => items[items.Count - 1];

        /// <summary>
        /// The int Range excludes its upper end, so the index stays in 0 .. Count-1.
        /// </summary>
        public static T RandomElement<T>(this IList<T> items) => items[UnityEngine.Random.Range(0, items.Count)];

        public static T GetRandomAndRemove<T>(this IList<T> items)
        {
            var index = UnityEngine.Random.Range(0, items.Count);
            var item = items[index];
            // The item is read before it is removed, so the removed one is the one returned.
            items.RemoveAt(index);
            return item;
        }

        public static Vector2 GetXZ(this Vector3 v) => new Vector2(v.x, v.z);

        /// <summary>
        /// Drops the height so ground positions compare without y.
        /// </summary>
        public static Vector3 GetX0Z(this Vector3 v) => new Vector3(v.x, 0, v.z);

        /// <summary>
        /// Compares squared lengths, so no square root: tolerance 0.1 accepts a squared distance up
        /// to 0.01.
        /// </summary>
        public static bool ApproxEq(this Vector3 a, Vector3 b, float tolerance) => (a - b).sqrMagnitude <= tolerance * tolerance;

        /// <summary>The duration of that many frames, in seconds, at the last frame's length.</summary>
        public static float FramesTime(this int frames) => frames * Time.deltaTime;

        public static TimeSpan ToTime(this float seconds) => TimeSpan.FromSeconds(seconds);
    }
}
