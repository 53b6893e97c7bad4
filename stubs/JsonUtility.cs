// Stand-in of UnityEngine.JsonUtility: Unity's field rules (public fields and [SerializeField] private fields
// of [Serializable] types, lists and arrays, nested classes, Unity structs as objects of their fields, object
// references as instance IDs), handing the JSON text itself to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>
    /// Serializes by walking the serializable fields from the highest non-engine base class down. A
    /// null string is written as an empty string, a null list as an empty array, a null class as a
    /// fresh instance, and any non-root engine object as its instance ID. Reading matches fields by
    /// name and leaves absent or null ones as they were.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var node = Write(obj, obj.GetType(), true);
            return node.ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : New(type);
            Read(JsonNode.Parse(json)?.AsObject(), target);
            return target;
        }
        public static void FromJsonOverwrite(string json, object target) => Read(JsonNode.Parse(json)?.AsObject(), target);

        static object New(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject)
                 && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Engine.Serializable(f.FieldType))
                        yield return f;
        }

        static JsonNode Write(object v, Type declared, bool root = false)
        {
            switch (v)
            {
                case null:
                    if (declared == typeof(string)) return JsonValue.Create("");
                    if (typeof(Object).IsAssignableFrom(declared)) return new JsonObject { ["instanceID"] = 0 };
                    if (declared.IsArray || typeof(IList).IsAssignableFrom(declared)) return new JsonArray();
                    if (declared.IsClass) return Write(New(declared), declared);
                    return null;
                case Object o when !root: return new JsonObject { ["instanceID"] = Object.Alive(o) ? o.GetInstanceID() : 0 };
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(System.Convert.ToInt64(e, CultureInfo.InvariantCulture));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case IConvertible c when v.GetType().IsPrimitive: return JsonValue.Create(System.Convert.ToInt64(c, CultureInfo.InvariantCulture));
                case IList l:
                    {
                        var a = new JsonArray();
                        Type et = v.GetType().IsArray ? v.GetType().GetElementType() : v.GetType().GetGenericArguments()[0];
                        foreach (var e in l) a.Add(Write(e, et));
                        return a;
                    }
            }
            var obj = new JsonObject();
            foreach (var f in Fields(v.GetType())) obj[f.Name] = Write(f.GetValue(v), f.FieldType);
            return obj;
        }

        static void Read(JsonObject json, object target)
        {
            if (json == null) return;
            foreach (var f in Fields(target.GetType()))
                if (json.TryGetPropertyValue(f.Name, out var n))
                    f.SetValue(target, Convert(n, f.FieldType, f.GetValue(target)));
        }

        static object Convert(JsonNode n, Type t, object existing)
        {
            if (n == null) return existing;
            if (typeof(Object).IsAssignableFrom(t))
            {
                int id = n is JsonObject jo && jo.TryGetPropertyValue("instanceID", out var idn) ? idn.GetValue<int>() : 0;
                var o = Engine.ById(id);
                return o != null && t.IsInstanceOfType(o) ? o : null;
            }
            if (t == typeof(string)) return n.GetValue<string>();
            if (t == typeof(bool)) return n.GetValueKind() == JsonValueKind.True || (n.GetValueKind() == JsonValueKind.Number && n.GetValue<double>() != 0);
            if (t.IsEnum) return Enum.ToObject(t, (long)n.GetValue<double>());
            if (t.IsPrimitive) return System.Convert.ChangeType(n.GetValue<double>(), t, CultureInfo.InvariantCulture);
            if (t.IsArray)
            {
                var arr = n.AsArray(); var et = t.GetElementType();
                var a = Array.CreateInstance(et, arr.Count);
                for (int i = 0; i < arr.Count; i++) a.SetValue(Convert(arr[i], et, null), i);
                return a;
            }
            if (typeof(IList).IsAssignableFrom(t))
            {
                var list = (IList)Activator.CreateInstance(t); var et = t.GetGenericArguments()[0];
                foreach (var e in n.AsArray()) list.Add(Convert(e, et, null));
                return list;
            }
            object target = existing ?? New(t);
            Read(n.AsObject(), target);
            return target;
        }
    }
}
