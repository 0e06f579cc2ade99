// Stand-in for the Unity engine's Application, SystemInfo and their enums, written for this project's build.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Raised for every Debug message (see Debug).
        public static event LogCallback logMessageReceived;

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
                handler(condition, stackTrace, type);
        }

        private static int targetFrameRateValue = -1;

        public static string persistentDataPath
        {
            get
            {
                string path = EngineHost.DataPath;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Fixed to LinuxPlayer in this stub, whereas Unity reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        // A built player, not the editor.
        public static bool isEditor
        {
            get { return false; }
        }

        // The application's bundle id, as the player's build settings would give it.
        public static string identifier
        {
            // A fixed string in this stub, whereas Unity returns the identifier set in the player
            // settings.
            get { return "com.example.game"; }
        }

        // The OS language, as the engine reports it.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (culture.Name.StartsWith("zh", StringComparison.OrdinalIgnoreCase))
                    return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                string english = culture.IsNeutralCulture ? culture.EnglishName : culture.Parent.EnglishName;
                if (string.IsNullOrEmpty(culture.Name))
                    return SystemLanguage.English;
                SystemLanguage found;
                if (Enum.TryParse(english, out found))
                    return found;
                switch (culture.TwoLetterISOLanguageName)
                {
                    case "nb":
                    case "nn":
                        return SystemLanguage.Norwegian;
                    case "sr":
                    case "hr":
                        return SystemLanguage.SerboCroatian;
                    default:
                        return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>
        /// Only stored in this stub; in Unity, setting it can also cap how fast frames are
        /// rendered.
        /// </summary>
        public static int targetFrameRate
        {
            get { return targetFrameRateValue; }
            set { targetFrameRateValue = value; }
        }

        /// <summary>
        /// Only logs the URL here, whereas Unity hands it to the operating system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>
        /// Only sets a flag on the host here, whereas Unity shuts the running player down.
        /// </summary>
        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }

        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return SceneManagement.SceneManager.IndexOfScene(levelName) >= 0;
        }

        // No advertising identifier exists on this platform: the request is refused and the callback never runs.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            return false;
        }
    }

    public static class SystemInfo
    {
        private static string deviceId;
        private static string deviceIdFolder;

        // Generated once and kept in DataPath/device_id.txt.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string folder = EngineHost.DataPath;
                if (deviceId != null && deviceIdFolder == folder)
                    return deviceId;
                string file = Path.Combine(folder, "device_id.txt");
                string id = File.Exists(file) ? File.ReadAllText(file).Trim() : "";
                if (id.Length == 0)
                {
                    id = Guid.NewGuid().ToString("N");
                    Directory.CreateDirectory(folder);
                    File.WriteAllText(file, id);
                }
                deviceId = id;
                deviceIdFolder = folder;
                return id;
            }
        }

        /// <summary>
        /// Always "PC" in this stub, whereas Unity reports the model of the device it runs on.
        /// </summary>
        public static string deviceModel
        {
            get { return "PC"; }
        }
    }
}
