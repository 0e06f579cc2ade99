// Stand-in for the two public helpers of the Unity port of Json.NET (Newtonsoft.Json.Utilities) that the game calls;
// the NuGet Newtonsoft.Json keeps them internal. Written for this project's build.
using System;

namespace Newtonsoft.Json.Utilities
{
    public static class ReflectionUtils
    {
        public static bool IsNullableType(Type t)
        {
            return !t.IsValueType || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>));
        }
    }

    public static class StringUtils
    {
        public static string FormatWith(this string format, IFormatProvider provider, params object[] args)
        {
            return string.Format(provider, format, args);
        }
    }
}
