// Stand-in for the Unity engine's message dispatch (Awake, Update, SendMessage... found by reflection), written for this project's build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // Finds the most derived method of that name taking one parameter (withArg) or none, public or private.
        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            string key = withArg ? name + "/1" : name;
            lock (cache)
            {
                Dictionary<string, MethodInfo> perType;
                if (!cache.TryGetValue(type, out perType))
                {
                    perType = new Dictionary<string, MethodInfo>();
                    cache[type] = perType;
                }
                MethodInfo found;
                if (perType.TryGetValue(key, out found))
                    return found;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == (withArg ? 1 : 0))
                        {
                            found = m;
                            break;
                        }
                    }
                    if (found != null)
                        break;
                }
                perType[key] = found;
                return found;
            }
        }

        // Calls the message on the behaviour; a method returning IEnumerator is started as a coroutine.
        // Exceptions are logged and swallowed, as the engine does. Returns whether a receiver was found.
        internal static bool Send(MonoBehaviour target, string name, object arg, bool hasArg)
        {
            Type type = target.GetType();
            MethodInfo m = hasArg ? (Find(type, name, true) ?? Find(type, name, false)) : (Find(type, name, false) ?? Find(type, name, true));
            if (m == null)
                return false;
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type pt = m.GetParameters()[0].ParameterType;
                object value = hasArg ? arg : null;
                if (value == null && pt.IsValueType)
                    value = Activator.CreateInstance(pt);
                args = new object[] { value };
            }
            object result;
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return true;
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
                return true;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
                Coroutines.Start(target, routine, null);
            return true;
        }
    }
}
