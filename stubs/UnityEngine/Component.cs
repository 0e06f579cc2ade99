// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (coroutines, Invoke), written for this project's build.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject attachedObject;
        internal bool awoken;

        protected Component()
        {
        }

        public GameObject gameObject
        {
            get { return attachedObject; }
        }

        public Transform transform
        {
            get { return attachedObject == null ? null : attachedObject.transform; }
        }

        public override string name
        {
            get { return attachedObject == null ? "" : attachedObject.name; }
            set { if (attachedObject != null) attachedObject.name = value; }
        }

        public string tag
        {
            get { return attachedObject.tag; }
            set { attachedObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return attachedObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return attachedObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return attachedObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return attachedObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return attachedObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return attachedObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            attachedObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            attachedObject.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            attachedObject.SendMessage(methodName, value, options);
        }

    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        protected Behaviour()
        {
        }

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                // Setting enabled on a destroyed behaviour is silently ignored here, whereas Unity
                // throws because the native object is gone.
                if (enabledFlag == value || isDestroyed)
                    return;
                enabledFlag = value;
                if (attachedObject != null && !attachedObject.isAsset && awoken && attachedObject.activeInHierarchy)
                {
                    MonoBehaviour mb = this as MonoBehaviour;
                    if (mb != null)
                    {
                        if (value)
                            EngineHost.Enable(mb);
                        else
                            Messages.Send(mb, "OnDisable", null, false);
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledFlag && !isDestroyed && awoken && attachedObject != null && attachedObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal bool startQueued;

        protected MonoBehaviour()
        {
        }

        // ---- Coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            System.Reflection.MethodInfo m = Messages.Find(GetType(), methodName, value != null) ?? Messages.Find(GetType(), methodName, value == null);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object result = m.GetParameters().Length == 1 ? m.Invoke(this, new object[] { value }) : m.Invoke(this, null);
            IEnumerator routine = result as IEnumerator;
            if (routine == null)
                return null;
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
                routine.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            Coroutines.StopWhere(this, c => c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopWhere(this, c => true);
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.CancelInvokes(this, methodName);
        }

    }
}
