// Stand-in for Unity's player loop (not a Unity type): one frame loop with a virtual clock, a
// single-thread SynchronizationContext pumped every frame, the frame messages, destruction and
// scene building through the host.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Component> Running = new List<Component>();
        private static readonly List<(float time, Object target)> DestroyQueue = new List<(float, Object)>();
        private static readonly List<(float time, Action action)> Timers = new List<(float, Action)>();
        private static readonly FrameContext Context = new FrameContext();
        private static MonoBehaviour _runner;

        /// <summary>What each scene name holds: the host builds the scene's objects when it is loaded.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        /// <summary>Once per frame, before Update: the physics stand-in steps here.</summary>
        public static event Action FixedUpdating;

        /// <summary>Once per frame, after every MonoBehaviour.Update.</summary>
        public static event Action Updating;

        /// <summary>Once per frame, after every LateUpdate.</summary>
        public static event Action LateUpdating;

        /// <summary>Sent by Reset so that stand-ins drop their state between runs.</summary>
        public static event Action Resetting;

        public static float FrameTime { get; set; } = 1f / 30f;

        /// <summary>Makes the loop's context current on this thread, so async code started from here continues on the loop.</summary>
        public static void Attach() => SynchronizationContext.SetSynchronizationContext(Context);

        internal static void Track(GameObject go) => Objects.Add(go);

        internal static IEnumerable<GameObject> AllObjects() => Objects.Where(o => o).ToArray();

        internal static void Enabled(Component c) => Running.Add(c);

        internal static void Disabled(Component c) => Running.Remove(c);

        public static Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            if (!_runner)
            {
                var go = new GameObject("Engine coroutines");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<MonoBehaviour>();
            }
            return _runner.StartCoroutine(routine);
        }

        /// <summary>Runs an action after the given virtual seconds, on the loop.</summary>
        internal static void After(float seconds, Action action) => Timers.Add((Time.time + seconds, action));

        internal static void ScheduleDestroy(Object obj, float delay) => DestroyQueue.Add((Time.time + delay, obj));

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.transform.DetachFromParent();
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                obj.IsDestroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.Children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (var c in go.Components.ToArray())
            {
                c.OnObjectDeactivated();
            }
            go.AppliedActive = false;
            foreach (var c in go.Components.ToArray())
            {
                if (c.Awoken)
                {
                    Messages.Call(c, "OnDestroy");
                }
                c.IsDestroyed = true;
            }
            go.IsDestroyed = true;
            Objects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                return;
            }
            c.OnObjectDeactivated();
            if (c.Awoken)
            {
                Messages.Call(c, "OnDestroy");
            }
            c.IsDestroyed = true;
            c.gameObject.Components.Remove(c);
        }

        /// <summary>One frame: clock, posted continuations, physics, Start, Update, coroutines, LateUpdate, destruction.</summary>
        public static void Step(float? deltaTime = null)
        {
            Attach();
            Time.Advance(deltaTime ?? FrameTime);
            Context.Pump();
            RunTimers();
            Guard(FixedUpdating);
            foreach (var c in Running.ToArray())
            {
                if (c.Running && !c.Started)
                {
                    c.Started = true;
                    Messages.Call(c, "Start");
                }
            }
            foreach (var c in Running.ToArray())
            {
                if (c.Running && c.Started)
                {
                    Messages.Call(c, "Update");
                }
            }
            Guard(Updating);
            foreach (var c in Running.ToArray())
            {
                if (c.Running && c is MonoBehaviour mb)
                {
                    foreach (var routine in mb.Coroutines.ToArray())
                    {
                        routine.Tick();
                    }
                }
            }
            foreach (var c in Running.ToArray())
            {
                if (c.Running && c.Started)
                {
                    Messages.Call(c, "LateUpdate");
                }
            }
            Guard(LateUpdating);
            foreach (var (time, target) in DestroyQueue.ToArray())
            {
                if (time <= Time.time)
                {
                    DestroyQueue.Remove((time, target));
                    DestroyNow(target);
                }
            }
        }

        /// <summary>Runs frames for the given virtual seconds.</summary>
        public static void Run(float seconds)
        {
            var end = Time.time + seconds;
            while (Time.time < end)
            {
                Frame();
            }
        }

        /// <summary>A frame that also gives wall-clock waits (Task.Delay) a millisecond, so they keep pace with the virtual clock.</summary>
        private static void Frame()
        {
            Step();
            Thread.Sleep(1);
        }

        /// <summary>Runs frames until the condition holds or the virtual seconds pass; says whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            var end = Time.time + maxSeconds;
            while (!condition())
            {
                if (Time.time >= end)
                {
                    return false;
                }
                Frame();
            }
            return true;
        }

        private static void RunTimers()
        {
            foreach (var timer in Timers.Where(t => t.time <= Time.time).ToArray())
            {
                Timers.Remove(timer);
                Guard(timer.action);
            }
        }

        private static void Guard(Action action)
        {
            if (action == null)
            {
                return;
            }
            foreach (Action a in action.GetInvocationList())
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Loads a scene: the objects not kept by DontDestroyOnLoad go, then the host builds the new ones.</summary>
        internal static void LoadScene(string sceneName)
        {
            foreach (var go in Objects.ToArray())
            {
                if (go && go.transform.parent == null && !go.KeptOnLoad && !go.IsTemplate)
                {
                    DestroyNow(go);
                }
            }
            Time.LevelLoaded();
            if (Scenes.TryGetValue(sceneName, out var build))
            {
                build();
            }
            else
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
            }
        }

        /// <summary>Destroys every object and clears the loop, the clock and the stand-ins' state.</summary>
        public static void Reset()
        {
            Attach();
            foreach (var go in Objects.ToArray())
            {
                if (go && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            Objects.Clear();
            Running.Clear();
            DestroyQueue.Clear();
            Timers.Clear();
            Scenes.Clear();
            Context.Clear();
            Time.Reset();
            Guard(Resetting);
        }

        /// <summary>The loop's SynchronizationContext: posts run on the next pump, on the loop's thread.</summary>
        private sealed class FrameContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> _queue =
                new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;

            public void Pump()
            {
                var count = _queue.Count;
                for (var i = 0; i < count && _queue.TryDequeue(out var item); i++)
                {
                    try
                    {
                        item.callback(item.state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            public void Clear()
            {
                while (_queue.TryDequeue(out _))
                {
                }
            }
        }
    }
}
