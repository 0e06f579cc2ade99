// Stand-in for the Unity engine's serialization rules and Instantiate (deep clone with reference remapping), written for this project's build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Called by the engine around (de)serialization: Resources loading and Instantiate.
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    internal static class Serialization
    {
        private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        // Engine-side types (this stand-in's own UnityEngine classes): their whole state counts as serialized.
        internal static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object)
                || t == typeof(ValueType);
        }

        // The fields the engine serializes for this type, base classes included:
        // public or [SerializeField], not static, const, readonly or [NonSerialized], of a serializable type.
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                List<FieldInfo> fields;
                if (fieldCache.TryGetValue(type, out fields))
                    return fields;
                fields = new List<FieldInfo>();
                for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                {
                    bool engine = IsEngineType(t);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
                            continue;
                        if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                            continue;
                        if (!engine && !IsSerializableType(f.FieldType, 0))
                            continue;
                        fields.Add(f);
                    }
                }
                fieldCache[type] = fields;
                return fields;
            }
        }

        // As after the engine's deserialization: serialized strings, arrays, lists and plain classes are never null.
        internal static void FillNulls(object target, int depth)
        {
            if (target == null || depth > 7)
                return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                if (IsEngineType(f.DeclaringType) || typeof(Object).IsAssignableFrom(t) || t.IsValueType)
                    continue;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (t == typeof(string))
                        value = "";
                    else if (t.IsArray)
                        value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (!t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        value = Activator.CreateInstance(t, true);
                    if (value == null)
                        continue;
                    f.SetValue(target, value);
                }
                // Elements of arrays and lists are not filled here. Unity's deserialization also
                // turns null plain-class elements into fresh instances.
                if (!t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && t != typeof(string))
                    FillNulls(value, depth + 1);
            }
        }

        internal static bool IsSerializableType(Type t, int depth)
        {
            if (depth > 1)
                return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
                return true;
            if (typeof(Object).IsAssignableFrom(t))
                return true;
            if (typeof(Delegate).IsAssignableFrom(t))
                return false;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
            if (IsEngineType(t))
                return true;
            if (t.Assembly == typeof(object).Assembly)
                return false;
            if (t.IsAbstract || t.IsInterface)
                return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }
    }

    internal static class Cloner
    {
        private sealed class RefComparer : IEqualityComparer<object>
        {
            internal static readonly RefComparer Instance = new RefComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }

        // Clones a GameObject (or a component's whole GameObject) with its children, or another asset.
        // A root clone keeps the original's world position and rotation and has no parent.
        internal static Object Instantiate(Object original)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            if (go == null && original is Component)
                go = ((Component)original).gameObject;
            if (go == null)
                return CloneAsset(original);

            Dictionary<object, object> map = new Dictionary<object, object>(RefComparer.Instance);
            GameObject clone = CloneTree(go.transform, null, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                Component src = pair.Key as Component;
                if (src != null && !(src is Transform))
                    CopyFields(src, pair.Value, map);
            }
            clone.name = go.name + "(Clone)";
            clone.transform.localPosition = go.transform.position;
            clone.transform.localRotation = go.transform.rotation;
            EngineHost.RegisterHierarchy(clone);
            return (Object)map[original];
        }

        private static GameObject CloneTree(Transform source, Transform parent, Dictionary<object, object> map)
        {
            GameObject src = source.attachedObject;
            GameObject dst = new GameObject(src.name, true);
            dst.activeSelfFlag = src.activeSelfFlag;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            Transform dt = dst.transform;
            map[source] = dt;
            dt.localPosition = source.localPosition;
            dt.localRotation = source.localRotation;
            dt.localScale = source.localScale;
            if (parent != null)
                dt.AttachSilently(parent);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.isDestroyed)
                    continue;
                Component copy = dst.AddComponentSilently(c.GetType());
                Behaviour b = c as Behaviour;
                if (b != null)
                    ((Behaviour)copy).enabledFlag = b.enabledFlag;
                map[c] = copy;
            }
            foreach (Transform child in source.children)
                CloneTree(child, dt, map);
            return dst;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Dictionary<object, object> map = new Dictionary<object, object>(RefComparer.Instance);
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            CopySerialized(src, dst, map, 0);
        }

        private static void CopySerialized(object src, object dst, Dictionary<object, object> map, int depth)
        {
            ISerializationCallbackReceiver receiver = src as ISerializationCallbackReceiver;
            if (receiver != null)
                receiver.OnBeforeSerialize();
            foreach (FieldInfo f in Serialization.SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
            if (depth == 0)
                Serialization.FillNulls(dst, 0);
            receiver = dst as ISerializationCallbackReceiver;
            if (receiver != null)
                receiver.OnAfterDeserialize();
        }

        private static object CopyValue(object value, Type declared, Dictionary<object, object> map, int depth)
        {
            if (value == null)
                return null;
            Object unityObject = value as Object;
            if (unityObject != null)
            {
                object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : value;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
                return value;
            if (depth > 10)
                return null;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                Type element = t.GetGenericArguments()[0];
                foreach (object item in (IList)value)
                    list.Add(CopyValue(item, element, map, depth + 1));
                return list;
            }
            if (t.IsValueType && Serialization.IsEngineType(t))
                return value;
            // A serializable struct of the game's is copied field by field, so its references are remapped too.
            if (!Serialization.IsSerializableType(t, 0))
                return value;
            object nested = Activator.CreateInstance(t, true);
            CopySerialized(value, nested, map, depth + 1);
            return nested;
        }
    }
}
