// Stand-in for the Unity engine (JsonUtility, handing on to Newtonsoft.Json); it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    // The engine's rules: public and [SerializeField] fields of the object and of nested
    // [Serializable] classes, lists and arrays; no properties, no dictionaries; unknown keys are
    // ignored and missing ones keep the field's initial value.
    public static class JsonUtility
    {
        sealed class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) => new List<MemberInfo>(Fields(type));

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.PropertyName = member.Name;
                p.Readable = p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type type)
            {
                var c = base.CreateObjectContract(type);
                c.DefaultCreator = () => Engine.New(type);
                c.DefaultCreatorNonPublic = false;
                return c;
            }
        }

        // Whole-number fields take any number (cut to a whole one), numeric text and true/false.
        sealed class Whole : JsonConverter
        {
            public override bool CanConvert(Type t) => t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
            {
                object v = reader.Value;
                if (v is long l) return Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
                double d = v switch
                {
                    bool b => b ? 1 : 0,
                    string s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var x) ? x : 0,
                    null => 0,
                    _ => Convert.ToDouble(v, CultureInfo.InvariantCulture),
                };
                return Convert.ChangeType(Math.Truncate(d), t, CultureInfo.InvariantCulture);
            }
        }

        static readonly Resolver resolver = new Resolver();
        static readonly Dictionary<Type, List<FieldInfo>> fields = new Dictionary<Type, List<FieldInfo>>();

        static readonly JsonSerializerSettings reading = new JsonSerializerSettings
        {
            ContractResolver = resolver,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            FloatParseHandling = FloatParseHandling.Double,
            Converters = { new Whole() },
        };

        static readonly JsonSerializerSettings writing = new JsonSerializerSettings { ContractResolver = resolver };

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            // Newtonsoft reads whatever T the text holds, so a top-level array or a plain value
            // such as "5" is read here. Unity's JsonUtility needs a JSON object at the top and
            // throws for anything else.
            var o = JsonConvert.DeserializeObject<T>(json, reading);
            Complete(o, 0);
            return o;
        }

        public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, writing);

        static List<FieldInfo> Fields(Type type)
        {
            if (fields.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            foreach (var f in Engine.SerializedFields(type)) if (Supported(f.FieldType, false)) list.Add(f);
            return fields[type] = list;
        }

        static bool Supported(Type t, bool element)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (t.IsArray) return !element && t.GetArrayRank() == 1 && Supported(t.GetElementType(), true);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return !element && Supported(t.GetGenericArguments()[0], true);
            if (typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(t)) return false;
            return !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false);
        }

        // After reading, nested serializable classes, lists and arrays are never null, as in the engine.
        static void Complete(object o, int depth)
        {
            if (o == null || depth > 10 || o.GetType().IsPrimitive || o is string) return;
            foreach (var f in Fields(o.GetType()))
            {
                var t = f.FieldType;
                if (t.IsValueType || t == typeof(string)) continue;
                var v = f.GetValue(o);
                if (v == null)
                {
                    v = t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Engine.New(t);
                    f.SetValue(o, v);
                }
                if (v is IList list) { foreach (var e in list) Complete(e, depth + 1); }
                else Complete(v, depth + 1);
            }
        }
    }
}
