// Stand-in for the engine's Java bridge (UnityEngine.AndroidJavaClass): there is no Java VM, so a Java class is
// the stand-in type of the same full name in this library, and its public static methods answer CallStatic.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message)
        {
        }
    }

    public class AndroidJavaClass : IDisposable
    {
        private readonly Type javaClass;

        public AndroidJavaClass(string className)
        {
            javaClass = typeof(AndroidJavaClass).Assembly.GetType(className, false);
            if (javaClass == null)
            {
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            }
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)Invoke(methodName, args);
        }

        public void Dispose()
        {
        }

        private object Invoke(string methodName, object[] args)
        {
            MethodInfo method = javaClass.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new AndroidJavaException("java.lang.NoSuchMethodError: " + javaClass.FullName + "." + methodName);
            }
            try
            {
                return method.Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                throw new AndroidJavaException(e.InnerException.ToString());
            }
        }
    }
}
