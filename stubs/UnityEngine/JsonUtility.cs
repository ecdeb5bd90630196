// Stand-in for UnityEngine.JsonUtility: public and [SerializeField] fields of serializable types, as Unity writes them.
// When an asset file is read (Resources.Load), a reference to another asset is written as its resource path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            // A list or array passed at top level is written here as a JSON array; Unity's ToJson
            // does not serialize a bare array or list and gives an empty object instead.
            return Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // For a ScriptableObject type this stub makes a new instance and fills it; Unity's
            // FromJson rejects ScriptableObject and MonoBehaviour types with an exception and
            // requires FromJsonOverwrite for them.
            object obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
            return ReadInto(JsonNode.Parse(json), obj);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { ReadInto(JsonNode.Parse(json), objectToOverwrite); }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        .Where(Clone.Serialized);
        }

        static JsonNode Write(object v, Type type)
        {
            if (v == null)
            {
                if (type == typeof(string)) return JsonValue.Create("");
                if (typeof(Object).IsAssignableFrom(type)) return new JsonObject { ["instanceID"] = 0 };
                if (type.IsArray || typeof(IList).IsAssignableFrom(type)) return new JsonArray();
                if (type.IsClass) v = Activator.CreateInstance(type, true);
            }
            switch (v)
            {
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case Object o: return new JsonObject { ["instanceID"] = o.GetInstanceID() };
            }
            if (v.GetType().IsPrimitive) return JsonValue.Create(Convert.ToDecimal(v, CultureInfo.InvariantCulture));
            if (v is IList list)
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var arr = new JsonArray();
                foreach (object e in list) arr.Add(Write(e, et));
                return arr;
            }
            var node = new JsonObject();
            foreach (FieldInfo f in Fields(v.GetType())) node[f.Name] = Write(f.GetValue(v), f.FieldType);
            return node;
        }

        internal static bool readingAsset;

        static object ReadInto(JsonNode node, object obj)
        {
            if (!(node is JsonObject o)) return obj;
            foreach (FieldInfo f in Fields(obj.GetType()))
                if (o.TryGetPropertyValue(f.Name, out JsonNode child)) f.SetValue(obj, Read(child, f.FieldType, f.GetValue(obj)));
            return obj;
        }

        static object Read(JsonNode node, Type type, object current)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return node.GetValue<JsonElement>().ValueKind == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<JsonElement>().ValueKind == JsonValueKind.String ? Enum.Parse(type, node.GetValue<string>()) : node.GetValue<long>());
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), type, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (node is JsonValue && readingAsset) return AssetRef(node.GetValue<string>(), type);
                return current;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = ((JsonArray)node).Select(n => Read(n, et, null)).ToList();
                if (type.IsArray)
                {
                    Array a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var l = (IList)Activator.CreateInstance(type);
                foreach (object e in items) l.Add(e);
                return l;
            }
            object target = current ?? Activator.CreateInstance(type, true);
            return ReadInto(node, target);
        }

        // A reference from one asset file to another: a registered or data asset, else a blank placeholder of that name.
        static Object AssetRef(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Object found = Resources.Load(path, type);
            if (found != null) return found;
            if (type == typeof(Sprite)) { Sprite s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)); s.name = path; return s; }
            if (type == typeof(AudioClip)) return AudioClip.Create(path, 44100 * 3, 2, 44100, false);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(4, 4) { name = path };
            return null;
        }
    }
}
