// Stand-in for UnityEngine.JsonUtility: JSON with Unity's field rules (public or [SerializeField] fields, [Serializable] nested types, lists, arrays, enums as numbers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>
        /// Nothing in these settings or in the resolver calls ISerializationCallbackReceiver, so
        /// unlike Unity's JsonUtility, which calls OnBeforeSerialize before writing an object and
        /// OnAfterDeserialize after reading one, those hooks never run through this stub.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MaxDepth = 64
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                // Newtonsoft writes a top-level number, string, array or list here as a bare JSON
                // value or array, while Unity looks only at the fields of the object passed and
                // gives {} for these.
                JsonSerializer.Create(Settings).Serialize(writer, obj);
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            }
            if (string.IsNullOrWhiteSpace(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            return JsonConvert.DeserializeObject(json, type, Settings) ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            if (!string.IsNullOrWhiteSpace(json))
            {
                JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
            }
        }

        private sealed class UnityFieldResolver : DefaultContractResolver
        {
            private static readonly AssetReferenceConverter AssetConverter = new AssetReferenceConverter();

            // Fields of base classes come first; the engine's own base classes hold nothing serialized.
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                bool isAsset = typeof(Object).IsAssignableFrom(objectType);
                for (Type type = objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    if (isAsset && type.Assembly == typeof(Object).Assembly && type.Namespace != null)
                    {
                        break;
                    }
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    members.InsertRange(0, type.GetFields(flags).Where(IsSerializedField));
                }
                return members.GroupBy(m => m.Name).Select(g => g.Last()).ToList();
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);
                foreach (FieldInfo field in GetSerializableMembers(type).Cast<FieldInfo>())
                {
                    foreach (FormerlySerializedAsAttribute former in field.GetCustomAttributes<FormerlySerializedAsAttribute>())
                    {
                        if (properties.All(p => p.PropertyName != former.oldName))
                        {
                            JsonProperty alias = CreateProperty(field, memberSerialization);
                            alias.PropertyName = former.oldName;
                            alias.ShouldSerialize = _ => false;
                            properties.Add(alias);
                        }
                    }
                }
                return properties;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                var field = (FieldInfo)member;
                Type type = field.FieldType;
                property.Readable = true;
                property.Writable = true;
                property.ValueProvider = new NonNullValueProvider(property.ValueProvider, type);
                // References to assets are not written; when read, a string names a resource and an object holds a ScriptableObject's fields.
                Type element = ElementType(type);
                // Unity instead writes each such reference as an object holding the asset's
                // instanceID; this stub writes none, and an object carrying an instanceID is not
                // looked up when read.
                if (typeof(Object).IsAssignableFrom(type))
                {
                    property.Converter = AssetConverter;
                    property.ShouldSerialize = _ => false;
                }
                else if (element != null && typeof(Object).IsAssignableFrom(element))
                {
                    property.ItemConverter = AssetConverter;
                    property.ShouldSerialize = _ => false;
                }
                return property;
            }

            // Unity builds objects through their parameterless constructor, or with none run when there is none.
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (!objectType.IsAbstract && !objectType.IsInterface && !typeof(Object).IsAssignableFrom(objectType))
                {
                    bool hasDefault = objectType.IsValueType || objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
                    contract.DefaultCreator = hasDefault
                        ? () => Activator.CreateInstance(objectType, true)
                        : () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            private static bool IsSerializedField(FieldInfo field)
            {
                if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                {
                    return false;
                }
                if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                {
                    return false;
                }
                Type type = field.FieldType;
                Type element = ElementType(type);
                return element != null ? IsSerializableType(element) : IsSerializableType(type);
            }

            private static bool IsSerializableType(Type type)
            {
                if (type.IsPrimitive || type == typeof(string) || type.IsEnum || typeof(Object).IsAssignableFrom(type))
                {
                    return type != typeof(IntPtr) && type != typeof(UIntPtr);
                }
                if (type.IsAbstract || type.IsInterface || type.IsPointer || type.IsByRef || type.ContainsGenericParameters
                    || typeof(Delegate).IsAssignableFrom(type) || typeof(IEnumerable).IsAssignableFrom(type)
                    || type.Assembly == typeof(object).Assembly)
                {
                    return false;
                }
                bool engineStruct = type.IsValueType && type.Namespace != null && type.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
                return engineStruct || type.IsDefined(typeof(SerializableAttribute), false);
            }

            // The element type of a one-dimensional array or a List<T>, whose elements are not collections themselves.
            private static Type ElementType(Type type)
            {
                Type element = type.IsArray && type.GetArrayRank() == 1 ? type.GetElementType()
                    : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0]
                    : null;
                if (element != null && (element.IsArray || (element.IsGenericType && element.GetGenericTypeDefinition() == typeof(List<>))))
                {
                    // Unity does not serialize a collection of collections: answer a type that is never serialized.
                    return typeof(IntPtr);
                }
                return element;
            }
        }

        // Unity writes a null string as "" and a null array or list as [].
        private sealed class NonNullValueProvider : IValueProvider
        {
            private readonly IValueProvider _inner;
            private readonly Type _type;

            public NonNullValueProvider(IValueProvider inner, Type type)
            {
                _inner = inner;
                _type = type;
            }

            public void SetValue(object target, object value) => _inner.SetValue(target, value);

            public object GetValue(object target)
            {
                object value = _inner.GetValue(target);
                if (value != null)
                {
                    return value;
                }
                if (_type == typeof(string))
                {
                    return string.Empty;
                }
                if (_type.IsArray)
                {
                    return Array.CreateInstance(_type.GetElementType(), 0);
                }
                return _type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(_type) : null;
            }
        }

        private sealed class AssetReferenceConverter : JsonConverter
        {
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.String)
                {
                    return Resources.Load((string)reader.Value, objectType);
                }
                if (reader.TokenType == JsonToken.StartObject && typeof(ScriptableObject).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                {
                    ScriptableObject asset = ScriptableObject.Construct(objectType);
                    serializer.Populate(reader, asset);
                    ScriptableObject.SendCreated(asset);
                    return asset;
                }
                reader.Skip();
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteNull();
            }
        }
    }
}
