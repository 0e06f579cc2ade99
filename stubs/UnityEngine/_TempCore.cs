// Temporary stand-in for engine core types owned by another helper; deleted before merge.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null); }
        public static void Destroy(Object o) { }
        public static T[] FindObjectsOfType<T>() where T : Object { return new T[0]; }
    }

    public class GameObject : Object
    {
        public Transform transform;
        public int layer;
        public string tag;
        public T GetComponent<T>() { return default(T); }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform;
        public T GetComponent<T>() { return default(T); }
        public T GetComponentInParent<T>() { return default(T); }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    public class Behaviour : Component
    {
        public bool enabled;
        public bool isActiveAndEnabled;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class YieldInstruction
    {
    }

    public class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public virtual bool keepWaiting { get { return false; } }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public static class EngineHost
    {
        public static string ServerAddress = "";
    }

    public static class Debug
    {
        public static void Log(object m) { Console.WriteLine(m); }
        public static void LogWarning(object m) { Console.WriteLine(m); }
        public static void LogError(object m) { Console.WriteLine(m); }
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
        public static float time;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount;
        public static float unscaledDeltaTime = 0.02f;
    }
}
