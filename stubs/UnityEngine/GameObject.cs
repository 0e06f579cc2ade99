// Stand-in for the Unity engine's GameObject (activation, components, tags, lookup, messages), written for this project's build.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keptOnLoad;
        // A template loaded from Resources: not part of the scene, gets no messages.
        internal bool isAsset;
        private Transform transformComponent;
        private string tagName = "Untagged";

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asAsset)
        {
            this.name = name;
            isAsset = asAsset;
            transformComponent = new Transform();
            transformComponent.attachedObject = this;
            this.components.Add(transformComponent);
            if (!asAsset)
                EngineHost.RegisterObject(this);
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || isAsset)
                    return false;
                Transform t = transformComponent;
                while (t != null)
                {
                    if (!t.attachedObject.activeSelfFlag)
                        return false;
                    t = t.parent;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // Here a destroyed object ignores the call, while Unity throws a
            // MissingReferenceException when SetActive is called on a destroyed GameObject.
            if (isDestroyed || activeSelfFlag == value)
                return;
            if (isAsset)
            {
                activeSelfFlag = value;
                return;
            }
            bool before = activeInHierarchy;
            activeSelfFlag = value;
            bool after = activeInHierarchy;
            if (before != after)
                EngineHost.HierarchyActivationChanged(this, after);
        }

        public string tag
        {
            get { return tagName; }
            // Any string is kept here, even a tag that is not defined, and null becomes
            // "Untagged". Unity gives an error for a tag that is not defined in its tag list.
            set { tagName = value ?? "Untagged"; }
        }

        /// <summary>
        /// This stub has no range check and stores any int, unlike Unity, which accepts only layers
        /// 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }

        // ---- Components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        private Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.attachedObject = this;
            components.Add(c);
            Serialization.FillNulls(c, 0);
            if (!isAsset && activeInHierarchy)
                EngineHost.ComponentAddedToActive(c);
            else if (!isAsset)
                EngineHost.ComponentAddedToInactive(c);
            return c;
        }

        internal Component AddComponentSilently(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.attachedObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.isDestroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        internal Component GetComponentByTypeName(string type)
        {
            foreach (Component c in components)
                if (!c.isDestroyed && (c.GetType().Name == type || c.GetType().FullName == type))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (!c.isDestroyed && c is T)
                    found.Add((T)(object)c);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(transformComponent, typeof(T), includeInactive, found, false);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++)
                result[i] = (T)(object)found[i];
            return result;
        }

        private static void CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> found, bool firstOnly)
        {
            GameObject go = t.attachedObject;
            if (go.isDestroyed)
                return;
            if (includeInactive || go.activeInHierarchy || (go.isAsset && go.activeSelfFlag))
            {
                foreach (Component c in go.components)
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                        if (firstOnly)
                            return;
                    }
                }
            }
            for (int i = 0; i < t.children.Count; i++)
            {
                CollectInChildren(t.children[i], type, includeInactive, found, firstOnly);
                if (firstOnly && found.Count > 0)
                    return;
            }
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        private Component GetComponentInParent(Type type)
        {
            Transform t = transformComponent;
            while (t != null)
            {
                GameObject go = t.attachedObject;
                if (go.activeInHierarchy || go.isAsset)
                {
                    Component c = go.GetComponent(type);
                    if (c != null)
                        return c;
                }
                t = t.parent;
            }
            return null;
        }

        // ---- Lookup ----

        public static GameObject Find(string name)
        {
            if (name == null)
                return null;
            string[] parts = name.Trim('/').Split('/');
            bool rootOnly = name.StartsWith("/");
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
                    continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.parent;
                    if (t == null || t.name != parts[i])
                    {
                        match = false;
                        break;
                    }
                }
                if (match && rootOnly && t.parent != null)
                    match = false;
                if (match)
                    return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // In this stub a tag that is not defined just yields an empty array, unlike Unity,
            // which throws for it.
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in EngineHost.LiveObjects())
                if (go.activeInHierarchy && go.tagName == tag)
                    found.Add(go);
            return found.ToArray();
        }

        // ---- Messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.isDestroyed)
                    continue;
                if (Messages.Send(mb, methodName, value, true))
                    received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

    }
}
