// Stand-in for Unity's asset deserialization of ScriptableObjects: reads a shipped .json file the way Unity reads an .asset
// (public and [SerializeField] fields, nested ScriptableObjects created in place, "m_Script" naming the class), then Awake and OnEnable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class ScriptableObjectAsset
    {
        static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        });

        /// <summary>Loader for Resources: a .json file becomes a ScriptableObject of the asked type (or the "m_Script" class).</summary>
        public static Object Load(string file, Type type)
        {
            if (Path.GetExtension(file) != ".json") return null;
            JObject json = JObject.Parse(File.ReadAllText(file));
            ScriptableObject so = Create(json, type);
            if (so != null && string.IsNullOrEmpty(so.name)) so.name = Path.GetFileNameWithoutExtension(file);
            return so;
        }

        static ScriptableObject Create(JObject json, Type type)
        {
            string script = (string)json["m_Script"];
            if (script != null)
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script)).FirstOrDefault(t => t != null) ?? type;
            }
            if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;

            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = (string)json["m_Name"] ?? "";
            using (JsonReader reader = json.CreateReader()) Serializer.Populate(reader, so);
            Invoke(so, "Awake");
            Invoke(so, "OnEnable");
            return so;
        }

        static void Invoke(object target, string method)
        {
            for (Type t = target.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(target, null); return; }
            }
        }

        /// <summary>Unity's rule: public or [SerializeField] instance fields, not [NonSerialized], readonly or const.</summary>
        class UnityFieldsResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Unlike Unity, no [Serializable] check is made on a field's type, so
                        // fields of unmarked classes, and dictionaries, are filled from the file
                        // too.
                        if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                        if (properties.Any(p => p.PropertyName == f.Name)) continue;
                        JsonProperty property = base.CreateProperty(f, MemberSerialization.Fields);
                        property.PropertyName = f.Name;
                        property.Readable = property.Writable = true;
                        property.Ignored = false;
                        properties.Add(property);
                    }
                }
                return properties;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (typeof(ScriptableObject).IsAssignableFrom(objectType) || objectType == typeof(Sprite)) contract.Converter = NestedConverter;
                return contract;
            }

            static readonly JsonConverter NestedConverter = new NestedScriptableObjectConverter();
        }

        /// <summary>A ScriptableObject referenced from another one is written in place in the file; a Sprite by its name (no art is shipped: a blank Sprite of that name).</summary>
        class NestedScriptableObjectConverter : JsonConverter
        {
            public override bool CanWrite { get { return false; } }
            public override bool CanConvert(Type objectType) { return typeof(ScriptableObject).IsAssignableFrom(objectType); }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                if (objectType == typeof(Sprite)) { Sprite sprite = Sprite.Create(null, new Rect(), Vector2.zero); sprite.name = (string)reader.Value; return sprite; }
                // Each nested object in the file becomes its own new instance, so no two fields
                // ever share one, where Unity can point several fields at one asset.
                return Create(JObject.Load(reader), objectType);
            }
        }
    }
}
