using System.IO;
using UnityEngine;

namespace RC
{
    /// <summary>
    /// Copies the game's log into a file in the persistent data folder, so a session's log can be
    /// read after the fact. Each start begins a fresh file.
    /// </summary>
    public static class RCDebug
    {
        public const string LOG_FILE_NAME = "rc_log.txt";

        private static string logPath;

        public static void StartLogWriter()
        {
            logPath = Path.Combine(Application.persistentDataPath, LOG_FILE_NAME);
            File.WriteAllText(logPath, string.Empty);

            // Removed first so that a second start does not write every line twice.
            Application.logMessageReceived -= writeLog;
            Application.logMessageReceived += writeLog;
        }

        private static void writeLog(string condition, string stackTrace, LogType type)
        {
            string line = type + ": " + condition + "\n";
            if (type == LogType.Error || type == LogType.Exception)
                line += stackTrace + "\n";
            File.AppendAllText(logPath, line);
        }
    }
}
