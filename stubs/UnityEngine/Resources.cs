// Stand-in for the Unity engine's Resources, ScriptableObject and TextAsset (assets read from files), written for this project's build.
//
// Asset format (files under EngineHost.ResourcesPath, normally 001_RC/Resources; a Resources path is the file's
// path below that folder without its extension, '/'-separated, e.g. Resources.Load("Data/levels") reads
// Data/levels.xml or Data/levels.txt ...):
//
// - TextAsset: any file that is not one of the JSON assets below (.txt, .xml, .bytes, .csv, plain .json ...).
//   text = the file read as UTF-8, bytes = the raw file.
// - ScriptableObject: "<name>.json" holding an object with "$type" (the full type name, e.g. "RC.DataItem.PartData";
//   nested types as "Outer+Inner") and its serialized fields by field name: the public fields and the non-public
//   [SerializeField] fields, base classes included (as the engine serializes them; properties are not read).
//       { "$type": "RC.DataItem.EquipmentData", "ID": 3, "price": 100, "icon": "gear",
//         "position": { "x": 1, "y": 2, "z": 0 }, "kind": "Wheel", "levels": [1, 2, 3] }
//   Enums by name or number; Vector2/3, Color, Quaternion as objects of their fields (x y z w / r g b a);
//   [Serializable] plain classes as nested objects; arrays and List<T> as arrays. The asset's name is the file name.
// - Prefab: "<name>.json" holding { "$prefab": node }, node =
//       { "name": "Root", "active": true, "tag": "Untagged", "layer": 0,
//         "localPosition": {"x":0,"y":0,"z":0}, "localEulerAngles": {"x":0,"y":0,"z":0}, "localScale": {"x":1,"y":1,"z":1},
//         "components": [ { "$type": "SomeGame.SomeBehaviour", "enabled": true, "someField": 5, ... } ],
//         "children": [ node, ... ] }
//   Every key but "components" is optional (defaults as shown; name defaults to the file name).
//   Component fields follow the ScriptableObject rules above.
// - References to engine objects (fields of a type derived from UnityEngine.Object), in either kind of asset:
//       null                                   no object
//       { "$ref": "Child/Grandchild" }         a GameObject of the same prefab by path of names below its root
//                                              ("" = the root); a Component-typed field gets that object's
//                                              component of the field's type, or { "$ref": "...", "$component": "TypeName" }
//       { "$asset": "Data/Other" }             another asset, loaded as with Resources.Load(path, fieldType)
//
// Loaded prefabs are inactive templates outside the scene (no messages, not found by FindObjectOfType) until
// Object.Instantiate clones them. Each file is loaded once; later loads return the same object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
        }

        internal static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serialization.FillNulls(so, 0);
            return so;
        }
    }

    public class TextAsset : Object
    {
        private byte[] data = new byte[0];

        public TextAsset()
        {
        }

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text
        {
            get
            {
                int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, start, data.Length - start);
            }
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.Ordinal);
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        [ThreadStatic]
        private static GameObject currentPrefab;

        internal static void ClearCache()
        {
            cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        internal static Object Load(string path, Type systemTypeInstance)
        {
            string full = Path.Combine(EngineHost.ResourcesPath, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (!Directory.Exists(dir))
                return null;
            List<string> files = new List<string>(Directory.GetFiles(dir));
            files.Sort(StringComparer.Ordinal);
            foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                foreach (string file in files)
                {
                    if (IsMeta(file) || !string.Equals(Path.GetFileNameWithoutExtension(file), stem, cmp))
                        continue;
                    Object found = Pick(LoadFile(file), systemTypeInstance);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        private static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> result = new List<Object>();
            string full = Path.Combine(EngineHost.ResourcesPath, path.Replace('/', Path.DirectorySeparatorChar));
            List<string> files = new List<string>();
            if (Directory.Exists(full))
            {
                files.AddRange(Directory.GetFiles(full, "*", SearchOption.AllDirectories));
            }
            else
            {
                Object single = Load(path, systemTypeInstance);
                if (single != null)
                    result.Add(single);
                return result.ToArray();
            }
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (IsMeta(file))
                    continue;
                Object found = Pick(LoadFile(file), systemTypeInstance);
                if (found != null)
                    result.Add(found);
            }
            return result.ToArray();
        }

        private static bool IsMeta(string file)
        {
            return file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase);
        }

        private static Object Pick(Object asset, Type type)
        {
            if (asset == null)
                return null;
            if (type.IsInstanceOfType(asset))
                return asset;
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
                return go.GetComponent(type);
            return null;
        }

        private static Object LoadFile(string file)
        {
            Object asset;
            if (cache.TryGetValue(file, out asset))
                return asset;
            byte[] data = File.ReadAllBytes(file);
            asset = null;
            if (file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                JObject root = null;
                try
                {
                    root = JToken.Parse(new TextAsset(data).text) as JObject;
                }
                catch (JsonException)
                {
                }
                if (root != null && root["$prefab"] is JObject)
                {
                    cache[file] = null;
                    asset = LoadPrefab((JObject)root["$prefab"], Path.GetFileNameWithoutExtension(file), file);
                }
                else if (root != null && root["$type"] != null)
                {
                    asset = LoadScriptableObject(root, Path.GetFileNameWithoutExtension(file), file);
                }
            }
            if (asset == null)
            {
                asset = new TextAsset(data);
                asset.name = Path.GetFileNameWithoutExtension(file);
            }
            cache[file] = asset;
            return asset;
        }

        internal static Type ResolveType(string name)
        {
            lock (typeCache)
            {
                Type t;
                if (typeCache.TryGetValue(name, out t))
                    return t;
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    t = asm.GetType(name, false);
                    if (t != null)
                        break;
                }
                if (t != null)
                    typeCache[name] = t;
                return t;
            }
        }

        private static Object LoadScriptableObject(JObject root, string name, string file)
        {
            string typeName = (string)root["$type"];
            Type type = ResolveType(typeName);
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Resources: unknown ScriptableObject type '" + typeName + "' in " + file);
                return null;
            }
            ScriptableObject so = ScriptableObject.CreateInstance(type);
            so.name = name;
            GameObject saved = currentPrefab;
            currentPrefab = null;
            try
            {
                Populate(so, root, file);
            }
            finally
            {
                currentPrefab = saved;
            }
            return so;
        }

        private sealed class PendingFields
        {
            internal object target;
            internal JObject data;
        }

        private static GameObject LoadPrefab(JObject node, string name, string file)
        {
            List<PendingFields> pending = new List<PendingFields>();
            GameObject root = BuildNode(node, name, null, pending, file);
            GameObject saved = currentPrefab;
            currentPrefab = root;
            try
            {
                foreach (PendingFields p in pending)
                    Populate(p.target, p.data, file);
            }
            finally
            {
                currentPrefab = saved;
            }
            return root;
        }

        private static GameObject BuildNode(JObject node, string defaultName, Transform parent, List<PendingFields> pending, string file)
        {
            GameObject go = new GameObject(node["name"] != null ? (string)node["name"] : defaultName, true);
            if (node["active"] != null)
                go.activeSelfFlag = (bool)node["active"];
            if (node["tag"] != null)
                go.tag = (string)node["tag"];
            if (node["layer"] != null)
                go.layer = (int)node["layer"];
            JsonSerializer serializer = CreateSerializer();
            Transform t = go.transform;
            if (node["localPosition"] != null)
                t.localPosition = node["localPosition"].ToObject<Vector3>(serializer);
            if (node["localEulerAngles"] != null)
                t.localEulerAngles = node["localEulerAngles"].ToObject<Vector3>(serializer);
            if (node["localScale"] != null)
                t.localScale = node["localScale"].ToObject<Vector3>(serializer);
            if (parent != null)
                t.AttachSilently(parent);
            JArray components = node["components"] as JArray;
            if (components != null)
            {
                foreach (JToken token in components)
                {
                    JObject data = token as JObject;
                    if (data == null)
                        continue;
                    string typeName = (string)data["$type"];
                    Type type = typeName == null ? null : ResolveType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type) || type == typeof(Transform))
                    {
                        Debug.LogError("Resources: unknown component type '" + typeName + "' in " + file);
                        continue;
                    }
                    Component c = go.AddComponentSilently(type);
                    Behaviour b = c as Behaviour;
                    if (b != null && data["enabled"] != null)
                        b.enabledFlag = (bool)data["enabled"];
                    PendingFields p = new PendingFields();
                    p.target = c;
                    p.data = data;
                    pending.Add(p);
                }
            }
            JArray children = node["children"] as JArray;
            if (children != null)
            {
                foreach (JToken child in children)
                    if (child is JObject)
                        BuildNode((JObject)child, "GameObject", t, pending, file);
            }
            return go;
        }

        private static void Populate(object target, JObject data, string file)
        {
            PopulateFields(target, data, file);
            Serialization.FillNulls(target, 0);
            ISerializationCallbackReceiver receiver = target as ISerializationCallbackReceiver;
            if (receiver != null)
                receiver.OnAfterDeserialize();
        }

        private static void PopulateFields(object target, JObject data, string file)
        {
            JsonSerializer serializer = CreateSerializer();
            foreach (FieldInfo f in Serialization.SerializedFields(target.GetType()))
            {
                JToken token = data[f.Name];
                if (token == null)
                    continue;
                try
                {
                    f.SetValue(target, token.ToObject(f.FieldType, serializer));
                }
                catch (Exception e)
                {
                    Debug.LogError("Resources: field '" + f.Name + "' of " + target.GetType().FullName + " in " + file + ": " + e.Message);
                }
            }
        }

        private static JsonSerializer CreateSerializer()
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver = new FieldContractResolver();
            settings.ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor;
            settings.MissingMemberHandling = MissingMemberHandling.Ignore;
            settings.TypeNameHandling = TypeNameHandling.None;
            settings.Converters.Add(new ObjectReferenceConverter());
            return JsonSerializer.Create(settings);
        }

        // Game classes: the fields the engine serializes. Engine value types (Vector3, Color, Rect ...): their public members.
        private sealed class FieldContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                if (Serialization.IsEngineType(objectType))
                    return base.GetSerializableMembers(objectType);
                return new List<MemberInfo>(Serialization.SerializedFields(objectType).ToArray());
            }

            // A collection type that keeps its own serialized fields (the callback pattern) is read as an object.
            protected override JsonContract CreateContract(Type objectType)
            {
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType) && !Serialization.IsEngineType(objectType))
                    return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                    contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo && !Serialization.IsEngineType(member.DeclaringType))
                {
                    p.Readable = true;
                    p.Writable = true;
                }
                return p;
            }
        }

        private sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                JObject obj = token as JObject;
                if (obj == null)
                    return null;
                if (obj["$asset"] != null)
                    return Load((string)obj["$asset"], objectType);
                if (obj["$ref"] != null)
                {
                    if (currentPrefab == null)
                        return null;
                    string path = (string)obj["$ref"];
                    Transform t = path.Length == 0 ? currentPrefab.transform : currentPrefab.transform.Find(path);
                    if (t == null)
                        return null;
                    GameObject go = t.gameObject;
                    if (obj["$component"] != null)
                        return go.GetComponentByTypeName((string)obj["$component"]);
                    if (objectType.IsInstanceOfType(go))
                        return go;
                    if (typeof(Component).IsAssignableFrom(objectType))
                        return go.GetComponent(objectType);
                }
                return null;
            }
        }
    }
}
