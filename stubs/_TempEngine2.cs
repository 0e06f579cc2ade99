// TEMPORARY: minimal engine declarations so the outside-library stand-ins compile before the engine stand-in lands. Deleted in the final commit.
using System;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        public static void DontDestroyOnLoad(Object target) { }
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get { return null; } }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        public GameObject(string name) { this.name = name; }
        public T AddComponent<T>() where T : Component { return null; }
        public static GameObject Find(string name) { return null; }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { }
    }

    public class TextAsset : Object
    {
        public string text { get { return null; } }
    }

    public static class Resources
    {
        public static Object Load(string path) { return null; }
    }

    public static class Application
    {
        public static string persistentDataPath { get { return null; } }
    }

    public static class PlayerPrefs
    {
        public static bool HasKey(string key) { return false; }
        public static string GetString(string key) { return null; }
        public static void SetString(string key, string value) { }
    }

    public struct Vector3
    {
        public float x, y, z;
    }
}
