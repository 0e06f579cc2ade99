// Stand-in for the Unity engine's PlayerPrefs, kept as a JSON file in EngineHost.DataPath, written for this project's build.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Values live in memory and are written to DataPath/PlayerPrefs.json on Save, on EngineHost.Reset
    /// (to the folder they were loaded from) and when the process exits.
    /// File format: {"key": {"int": 5}} / {"key": {"float": 1.5}} / {"key": {"string": "text"}}.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static readonly object sync = new object();
        private static Dictionary<string, object> values;
        private static string loadedFrom;
        private static bool dirty;
        private static bool exitHooked;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    Load();
                return values;
            }
        }

        private static void Load()
        {
            values = new Dictionary<string, object>();
            loadedFrom = Path.Combine(EngineHost.DataPath, FileName);
            dirty = false;
            if (!exitHooked)
            {
                exitHooked = true;
                AppDomain.CurrentDomain.ProcessExit += (s, e) => Save();
            }
            if (!File.Exists(loadedFrom))
                return;
            try
            {
                JObject root = JObject.Parse(File.ReadAllText(loadedFrom));
                foreach (JProperty p in root.Properties())
                {
                    JObject entry = p.Value as JObject;
                    if (entry == null)
                        continue;
                    if (entry["int"] != null)
                        values[p.Name] = entry["int"].Value<int>();
                    else if (entry["float"] != null)
                        values[p.Name] = entry["float"].Value<float>();
                    else if (entry["string"] != null)
                        values[p.Name] = entry["string"].Value<string>();
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + loadedFrom + ": " + e.Message);
            }
        }

        // Saves pending changes to the folder they came from, then loads from the current DataPath.
        internal static void Reload()
        {
            lock (sync)
            {
                if (values != null)
                    Save();
                values = null;
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                if (values == null || !dirty)
                    return;
                JObject root = new JObject();
                foreach (KeyValuePair<string, object> kv in values)
                {
                    JObject entry = new JObject();
                    if (kv.Value is int)
                        entry["int"] = (int)kv.Value;
                    else if (kv.Value is float)
                        entry["float"] = (float)kv.Value;
                    else
                        entry["string"] = (string)kv.Value;
                    root[kv.Key] = entry;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
                string temp = loadedFrom + ".tmp";
                File.WriteAllText(temp, root.ToString(Formatting.Indented));
                if (File.Exists(loadedFrom))
                    File.Delete(loadedFrom);
                File.Move(temp, loadedFrom);
                dirty = false;
            }
        }

        private static void Set(string key, object value)
        {
            lock (sync)
            {
                Values[key] = value;
                dirty = true;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (sync)
            {
                object v;
                if (Values.TryGetValue(key, out v) && v is T)
                    return (T)v;
                return defaultValue;
            }
        }

        /// <summary>
        /// No SetFloat or GetFloat exists here, unlike Unity, so a float entry loaded from the file
        /// can only be seen through HasKey, or written out again by Save.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static int GetInt(string key)
        {
            return Get(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static string GetString(string key)
        {
            return Get(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static bool HasKey(string key)
        {
            lock (sync)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                if (Values.Remove(key))
                    dirty = true;
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Values.Clear();
                dirty = true;
            }
        }
    }
}
