// Stand-in for the Unity engine's Object (fake null, Destroy, Instantiate, Find), written for this project's build.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;

        private readonly int instanceId;
        private string objectName = "";
        internal bool isDestroyed;

        public Object()
        {
            lock (typeof(Object))
            {
                // Every object here gets the next positive ID (1, 2, 3 and so on) in creation
                // order, while Unity gives objects created at runtime negative IDs.
                instanceId = nextInstanceId++;
            }
        }

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        internal virtual bool IsAlive
        {
            get { return !isDestroyed; }
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null)
                return false;
            return CompareBaseObjects(this, o);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            if (!IsAlive)
                return "null";
            return name + " (" + GetType().FullName + ")";
        }

        private static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null);
            bool bNull = ReferenceEquals(b, null);
            if (aNull && bNull)
                return true;
            if (bNull)
                return !a.IsAlive;
            if (aNull)
                return !b.IsAlive;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;
            EngineHost.ScheduleDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (target == null)
                return;
            GameObject go = target as GameObject;
            if (go == null && target is Component)
                go = ((Component)target).gameObject;
            if (go == null)
                return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.keptOnLoad = true;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        private static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineHost.FindActive(type))
                return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in EngineHost.FindActive(typeof(T)))
                found.Add((T)o);
            return found.ToArray();
        }

    }
}
