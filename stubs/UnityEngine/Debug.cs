// Stand-in for the Unity engine's Debug (log to the console with a level prefix), written for this project's build.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object sync = new object();

        private static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (sync)
            {
                Console.WriteLine("[" + level + "] " + text);
            }
        }

        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void Log(object message, Object context)
        {
            Write("Log", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            Write("Exception", exception);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write("Log", string.Format(format, args));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write("Warning", string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write("Error", string.Format(format, args));
        }

        // Drawing in the scene view: nothing to draw headless.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }
}
