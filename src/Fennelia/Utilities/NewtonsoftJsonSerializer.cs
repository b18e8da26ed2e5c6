using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Fennelia.Utilities
{
    /// <summary>
    /// JSON through Newtonsoft.Json. Unity's value types (vectors, colours, rects…) are written as
    /// their public fields only, since properties like Vector3.normalized would recurse forever.
    /// </summary>
    public class NewtonsoftJsonSerializer : IJsonSerializer
    {
        private readonly JsonSerializerSettings _settings = new()
        {
            ContractResolver = new UnityValueTypeContractResolver()
        };

        public string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, _settings);
        }

        public T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, _settings);
        }

        public object FromJson(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type, _settings);
        }

        /// <summary>
        /// Splits a JSON array into the JSON text of each of its items.
        /// </summary>
        public List<string> GetAllObjectJsonsInArray(string json)
        {
            return JArray.Parse(json).Select(item => item.ToString(Formatting.None)).ToList();
        }

        private class UnityValueTypeContractResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = base.CreateProperties(type, memberSerialization);
                if (!type.IsValueType || type.Namespace == null || !type.Namespace.StartsWith("UnityEngine"))
                {
                    return properties;
                }

                return properties
                    .Where(p => type.GetField(p.UnderlyingName, BindingFlags.Public | BindingFlags.Instance) != null)
                    .ToList();
            }
        }
    }
}
