// Stand-in for the Unity engine's UnityEvent and UnityAction (runtime listeners plus the persistent calls a scene wires, called by reflection), written for this project's build.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    // One call wired in the editor: a target object, the name of one of its methods and, for a
    // method with one parameter, the fixed argument passed to it.
    [Serializable]
    public class PersistentCall
    {
        [SerializeField]
        private Object m_Target;
        [SerializeField]
        private string m_MethodName;
        [SerializeField]
        private bool m_HasArgument;
        [SerializeField]
        private object m_Argument;

        // For the engine's serializer.
        private PersistentCall()
        {
        }

        public Object target { get { return m_Target; } }
        public string methodName { get { return m_MethodName; } }

        internal void Invoke(object[] eventArgs)
        {
            // A destroyed or missing target is skipped, as in Unity.
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName))
                return;
            object[] args;
            if (m_HasArgument)
                args = new[] { m_Argument };
            else
                args = eventArgs;
            MethodInfo method = Find(m_Target.GetType(), m_MethodName, args);
            if (method == null)
            {
                Debug.LogError("Invalid method data for " + m_Target.name + "." + m_MethodName);
                return;
            }
            UnityEventBase.Call(method, m_Target, method.GetParameters().Length == 0 ? null : args);
        }

        private static MethodInfo Find(Type type, string name, object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && args.Length == 0)
                        return m;
                    if (ps.Length != args.Length)
                        continue;
                    bool fits = true;
                    for (int i = 0; i < ps.Length; i++)
                    {
                        if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
                            fits = false;
                    }
                    if (fits)
                        return m;
                }
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // Calls by reflection and lets the called code's own exception through.
        internal static void Call(MethodBase method, object target, object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                if (e.InnerException == null)
                    throw;
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls.Count;
        }

        public Object GetPersistentTarget(int index)
        {
            return index >= 0 && index < m_PersistentCalls.Count ? m_PersistentCalls[index].target : null;
        }

        public string GetPersistentMethodName(int index)
        {
            return index >= 0 && index < m_PersistentCalls.Count ? m_PersistentCalls[index].methodName : string.Empty;
        }

        // Runs the persistent calls, as in Unity.
        protected void InvokeAll(object[] args)
        {
            PersistentCall[] persistent = m_PersistentCalls.ToArray();
            foreach (PersistentCall call in persistent)
                call.Invoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent()
        {
        }

        public void Invoke()
        {
            InvokeAll(new object[0]);
        }
    }
}
