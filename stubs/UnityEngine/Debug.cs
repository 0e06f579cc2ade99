// Stand-in for the Unity engine's Debug (log to the console with a level prefix), written for this project's build.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        private static readonly object sync = new object();

        // A release build.
        public static bool isDebugBuild
        {
            // This always gives false, whereas Unity gives true in the editor and in development
            // builds.
            get { return false; }
        }

        private static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            LogType type = level == "Warning" ? LogType.Warning : level == "Error" ? LogType.Error : LogType.Log;
            // Only errors carry a stack trace to logMessageReceived; log and warning messages pass
            // an empty one, whereas Unity by default supplies a script stack trace for them too.
            Write(level, text, text, type == LogType.Error ? Environment.StackTrace : "", type);
        }

        // Writes the line and hands the message to Application.logMessageReceived (one call at a time, from any thread).
        private static void Write(string level, string line, string condition, string stackTrace, LogType type)
        {
            lock (sync)
            {
                Console.WriteLine("[" + level + "] " + line);
                try
                {
                    Application.RaiseLogMessage(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[Exception] " + e);
                }
            }
        }

        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            if (exception == null)
            {
                Write("Exception", "Null", "Null", "", LogType.Exception);
                return;
            }
            Write("Exception", exception.ToString(), exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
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
