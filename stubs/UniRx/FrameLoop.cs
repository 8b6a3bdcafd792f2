// Stand-in for UniRx's main-thread dispatcher: runs per-frame steps on the stand-in engine's loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// Steps registered here run once per frame, in registration order, starting with the frame
    /// after the one they were registered in. A step returns false when it is finished. A step that
    /// throws is logged and dropped; the others still run.
    /// </summary>
    internal static class FrameLoop
    {
        private static readonly List<Entry> _updateEntries = new List<Entry>();
        private static readonly List<Entry> _lateUpdateEntries = new List<Entry>();

        static FrameLoop()
        {
            Engine.Updating += () => Run(_updateEntries);
            Engine.LateUpdating += () => Run(_lateUpdateEntries);
        }

        public static IDisposable OnUpdate(Func<bool> step)
        {
            return Add(_updateEntries, step);
        }

        public static IDisposable OnLateUpdate(Func<bool> step)
        {
            return Add(_lateUpdateEntries, step);
        }

        private static IDisposable Add(List<Entry> entries, Func<bool> step)
        {
            var entry = new Entry(step, Time.frameCount);
            entries.Add(entry);
            return entry;
        }

        private static void Run(List<Entry> entries)
        {
            var frame = Time.frameCount;
            var count = entries.Count;
            for (var i = 0; i < count; i++)
            {
                var entry = entries[i];
                if (entry.IsRemoved || entry.StartFrame == frame)
                {
                    continue;
                }

                try
                {
                    if (!entry.Step())
                    {
                        entry.IsRemoved = true;
                    }
                }
                catch (Exception exception)
                {
                    entry.IsRemoved = true;
                    Debug.LogException(exception);
                }
            }

            entries.RemoveAll(e => e.IsRemoved);
        }

        private sealed class Entry : IDisposable
        {
            public readonly Func<bool> Step;
            public readonly int StartFrame;
            public bool IsRemoved;

            public Entry(Func<bool> step, int startFrame)
            {
                Step = step;
                StartFrame = startFrame;
            }

            public void Dispose()
            {
                IsRemoved = true;
            }
        }
    }
}
