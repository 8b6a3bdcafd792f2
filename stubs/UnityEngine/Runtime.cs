// Stand-in for Unity's runtime services: Time on the virtual clock, Debug, Application, Screen,
// SystemInfo, QualitySettings, Input (fed by the host), Handheld, and the serialization attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        private static float _levelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeSinceLevelLoad => time - _levelLoadTime;
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += deltaTime;
        }

        internal static void LevelLoaded() => _levelLoadTime = time;

        internal static void Reset()
        {
            time = deltaTime = _levelLoadTime = 0;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static bool isDebugBuild => true;

        /// <summary>Where the host wants the log lines; none by default.</summary>
        public static Action<LogType, string> Echo;

        public static void Log(object message) => Write(LogType.Log, message?.ToString(), "");

        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString(), "");

        public static void LogError(object message) => Write(LogType.Error, message?.ToString(), "");

        public static void LogException(Exception exception) =>
            Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "");

        private static void Write(LogType type, string message, string stackTrace)
        {
            Echo?.Invoke(type, type == LogType.Exception ? message + "\n" + stackTrace : message);
            Application.Report(message, stackTrace, type);
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Always LinuxPlayer in this stub, whatever the host runs on; Unity reports the platform
        /// the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SomethingIO");

        public static string dataPath => AppContext.BaseDirectory;

        /// <summary>What OpenURL was asked to open, in order.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static void OpenURL(string url) => OpenedURLs.Add(url);

        /// <summary>The host keeps running; a person leaves it with its own quit command.</summary>
        public static void Quit()
        {
        }

        internal static void Report(string message, string stackTrace, LogType type) =>
            logMessageReceived?.Invoke(message, stackTrace, type);
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, so the host can pick the screen size; in Unity width and height are
        /// read-only and come from the display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize { get; set; } = 4096;
        public static string deviceUniqueIdentifier { get; set; } = "standin-device-0001";
        public static string deviceModel => "Stand-in device";
    }

    public static class QualitySettings
    {
        public static int Level { get; private set; } = 2;

        public static float resolutionScalingFixedDPIFactor { get; set; } = 1f;

        /// <summary>
        /// applyExpensiveChanges is ignored, and any index is stored as given; in Unity the flag
        /// decides whether expensive changes are applied at once.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => Level = index;
    }

    public static class Handheld
    {
        public static int Vibrations { get; private set; }

        public static void Vibrate() => Vibrations++;
    }

    public enum KeyCode
    {
        None,
        E,
        Escape
    }

    /// <summary>Keys and axes come from the host, not a keyboard: a pressed key is down for the next frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        private static int _pressedFrame = -1;

        static Input()
        {
            // A key pressed in an earlier run is not down at the same frame of the next.
            Engine.Resetting += () => _pressedFrame = -1;
        }

        /// <summary>
        /// Fixed at zero, as GetAxis is fixed at 0 and GetMouseButton at false: this stub reads no
        /// mouse or axes, unlike Unity, which reads the devices.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;

        public static void PressKey(KeyCode key)
        {
            if (_pressedFrame != Time.frameCount + 1)
            {
                Pressed.Clear();
            }
            _pressedFrame = Time.frameCount + 1;
            Pressed.Add(key);
        }

        public static bool GetKeyDown(KeyCode key) => _pressedFrame == Time.frameCount && Pressed.Contains(key);

        public static float GetAxis(string axisName) => 0f;

        public static bool GetMouseButton(int button) => false;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// Neither bound is kept, unlike Unity's RangeAttribute, which stores them in min and max.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute()
        {
        }

        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] Types;

        public RequireComponent(Type requiredComponent) => Types = new[] { requiredComponent };

        public RequireComponent(Type requiredComponent, Type requiredComponent2) => Types = new[] { requiredComponent, requiredComponent2 };
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
