// Stand-in for the Unity engine's assertions (UnityEngine.Assertions) and AOT's MonoPInvokeCallback attribute, written for this project's build.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage != null ? message + "\n" + userMessage : message)
        {
        }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition)
        {
            IsTrue(condition, null);
        }

        public static void IsTrue(bool condition, string message)
        {
            if (!condition)
                throw new AssertionException("Value was False", message);
        }

        public static void IsFalse(bool condition)
        {
            IsFalse(condition, null);
        }

        public static void IsFalse(bool condition, string message)
        {
            if (condition)
                throw new AssertionException("Value was True", message);
        }
    }
}

namespace AOT
{
    // Marks a static method that native code calls back; nothing to do on this host.
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
