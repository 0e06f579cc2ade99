// Stand-in for the Unity engine's Java bridge (AndroidJavaObject, AndroidJavaClass): this host is not Android, so no Java class is reached, written for this project's build.
using System;

namespace UnityEngine
{
    // Constructing one logs it; calls do nothing and every answer is the type's default.
    public class AndroidJavaObject : IDisposable
    {
        private readonly string m_ClassName;

        protected AndroidJavaObject(string className, bool log)
        {
            m_ClassName = className;
            if (log)
                Debug.Log("AndroidJavaClass: " + className + " (no Java on this host)");
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true)
        {
        }
    }
}
