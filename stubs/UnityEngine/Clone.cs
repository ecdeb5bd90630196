// Stand-in for Unity's Instantiate: copies a hierarchy the way the serializer does, remapping inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Clone
    {
        internal static GameObject GameObjectOf(Object o)
        {
            return o is GameObject g ? g : o is Component c ? c.gameObject : null;
        }

        internal static Object Of(Object original)
        {
            GameObject source = GameObjectOf(original);
            if (source == null) return CopyAsset(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = null;
            Engine.Build(() =>
            {
                bool wasAsset = Engine.buildingAsset;
                Engine.buildingAsset = false;
                try { copy = Shell(source, null, map); }
                finally { Engine.buildingAsset = wasAsset; }
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) Fill(from, (Component)pair.Value, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform) && ((Component)pair.Value).gameObject.activeInHierarchy) Engine.Added((Component)pair.Value);
            });
            copy.name = source.name + "(Clone)";
            return original is GameObject ? (Object)copy : (Object)map[original];
        }

        // Creates the objects and components (without calling anything) and records what maps to what.
        static GameObject Shell(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform);
            go.tag = source.tag; go.layer = source.layer;
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            map[source.transform] = go.transform;
            CopyFields(source.transform, go.transform, map, typeof(Component));
            if (parent != null) { go.transform.parentValue = parent; parent.children.Add(go.transform); }
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in source.transform.children)
                if (!child.destroyed) Shell(child.gameObject, go.transform, map);
            return go;
        }

        static void Fill(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
            CopyFields(from, to, map, typeof(Component));
        }

        static IEnumerable<FieldInfo> Fields(Type type, Type stop)
        {
            for (Type t = type; t != null && t != stop && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool EngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            // An array whose elements are themselves arrays or lists passes this check and is
            // copied, though Unity's serializer drops such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericType) return false;
            return EngineType(t) || t.IsSerializable;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, Type stop)
        {
            bool engine = EngineType(from.GetType());
            foreach (FieldInfo f in Fields(from.GetType(), stop))
            {
                if (engine ? (f.Name == "go" || f.Name == "parentValue" || f.Name == "children" || f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(MonoBehaviour)) : !Serialized(f)) continue;
                if (f.IsInitOnly && !engine) continue;
                object value = Value(f.GetValue(from), map, engine);
                if (f.IsInitOnly) continue;
                f.SetValue(to, value);
            }
        }

        static object Value(object v, Dictionary<object, object> map, bool shallow)
        {
            // A null field holding a plain class, an array or a list stays null in the copy.
            // Unity's serializer instead gives the clone an empty array or list, or a new instance
            // of the class.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Value(a.GetValue(i), map, shallow), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in list) nl.Add(Value(e, map, shallow));
                return nl;
            }
            if (shallow && !t.IsValueType) return v;
            if (t.IsValueType && EngineType(t)) return v;
            if (!t.IsSerializable && !t.IsValueType) return v;
            object copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
            CopyFields(v, copy, map, null);
            return copy;
        }

        static Object CopyAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), typeof(Object));
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
