// Stand-in for Unity's Java bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass): there is no Java VM, so
// static fields read as null/default and calls are only recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>Every Call, in order: the Java method name and its arguments.</summary>
        public static readonly List<(string Method, object[] Args)> Calls = new List<(string, object[])>();

        static AndroidJavaObject()
        {
            Engine.Resetting += () => Calls.Clear();
        }

        internal AndroidJavaObject()
        {
        }

        public void Call(string methodName, params object[] args)
        {
            Calls.Add((methodName, args));
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Calls.Add((methodName, args));
            return default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        /// <summary>No VM behind it: every static field is unset (currentActivity is null).</summary>
        public T GetStatic<T>(string fieldName)
        {
            return default;
        }
    }
}
