/*
 * Turns objects into a JSON envelope that holds the assembly-qualified type name plus the
 * serialized value, and rebuilds objects from such envelopes without a type argument. Serialize
 * wraps SerializeRaw, and the private Deserialize resolves the envelope's type and mirrors
 * SerializeRaw's choice of branch. The injected serializer writes the envelopes and ordinary
 * objects, while an owned Newtonsoft instance handles enumerables, Vector2Int and Vector3Int.
 * Lists whose elements use Unity serialization hooks are processed element by element through
 * recursion in both directions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Fennelia.Utilities;
using ModestTree;
using UnityEngine;

namespace SongsOfConquest.Common.Map {

    /// <summary>
    /// Type must resolve through Type.GetType, or Deserialize returns null.
    /// </summary>
    [Serializable]
    internal class SerializableMapEntityMessage
    {
        public string Type;

        public string Value;
    }

    public class ObjectSerializer : IObjectSerializer
    {
        IJsonSerializer _jsonSerializer;
        NewtonsoftJsonSerializer _newtonsoftSerializer;

        public ObjectSerializer(IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;
            _newtonsoftSerializer = new NewtonsoftJsonSerializer();
        }

        public string Serialize(object obj)
        {
            string typeName = obj.GetType().AssemblyQualifiedName;
            SerializableMapEntityMessage serializableMessage = new SerializableMapEntityMessage
            {
                Type = typeName,
                Value = SerializeRaw(obj)
            };

            return _jsonSerializer.ToJson(serializableMessage);
        }

        /// <summary>
        /// The branches are checked in this order: lists of non-primitive, non-string items, then
        /// primitives and strings, then enumerables and integer vectors, then everything else. For
        /// example, List&lt;Foo&gt; takes the first branch. int[] takes the third because its item
        /// type is primitive. ArrayList also takes the third because it has no IList&lt;&gt;
        /// interface.
        /// </summary>
        public string SerializeRaw(object obj)
        {
            Type type = obj.GetType();
            string data = null;
            if (typeof(IList).IsAssignableFrom(type) && GetItemTypeFromArrayType(type) is Type itemType && !itemType.IsPrimitive && itemType != typeof(string))
            {
                IList list = obj as IList;
                if (list != null && list.Count > 0)
                {
                    // Only the first element's runtime type is checked, so the list is treated as
                    // uniform. If that type implements ISerializationCallbackReceiver or declares
                    // any [SerializeField] field, each element goes through a recursive
                    // SerializeRaw call and the results are joined into one array.
                    Type elementType = list[0].GetType();
                    BindingFlags bFlags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
                    if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(elementType)
                        || elementType.GetFields(bFlags).Any(x => x.HasAttribute(typeof(SerializeField))))
                    {
                        List<string> serializedArrayItems = new List<string>();
                        for (int i = 0; i < list.Count; i++)
                        {
                            object item = list[i];
                            serializedArrayItems.Add(SerializeRaw(item));
                        }

                        data = BuildJsonFromSerializedArray(serializedArrayItems);
                    }
                    else
                    {
                        data = _newtonsoftSerializer.ToJson(obj);
                    }
                }
                else
                {
                    // An empty list has no element to inspect, so Newtonsoft serializes it
                    // directly.
                    data = _newtonsoftSerializer.ToJson(obj);
                }
            }
            else if (type.IsPrimitive || type == typeof(string))
            {
                // Floats use the invariant culture, so 1.5f becomes "1.5" even under a
                // comma-decimal locale.
                data = type == typeof(float) ? Convert.ToString(obj, CultureInfo.InvariantCulture) : obj.ToString();
            }
            else if (OtherSerializerCanDoBetter(type))
            {
                data = _newtonsoftSerializer.ToJson(obj);
            }
            else
            {
                data = _jsonSerializer.ToJson(obj);
            }

            return data;
        }

        /// <summary>
        /// Wraps JSON that was produced elsewhere in the same envelope shape that Serialize writes,
        /// so Deserialize can read it.
        /// </summary>
        public string Serialize(Type objType, string json)
        {
            string typeName = objType.AssemblyQualifiedName;
            SerializableMapEntityMessage serializableMessage = new SerializableMapEntityMessage
            {
                Type = typeName,
                Value = json
            };

            return _jsonSerializer.ToJson(serializableMessage);
        }

        /// <summary>
        /// The cast uses as, so an envelope holding some other type gives null instead of throwing.
        /// </summary>
        public T Deserialize<T>(string json) where T : class
        {
            return Deserialize(json) as T;
        }

        private object Deserialize(string json)
        {
            // This is way too special for NewtonSoftSerializer supporting parsing to types without knowing the type param T

            SerializableMapEntityMessage message = _jsonSerializer.FromJson<SerializableMapEntityMessage>(json);
            // A malformed or type-less envelope, or a type name no loaded assembly resolves,
            // yields null.
            if(message == null || message.Type == null)
                return null;

            Type type = Type.GetType(message.Type);

            if(type == null)
                return null;

            if (type.IsPrimitive || type == typeof(string))
            {
                if (type == typeof(string))
                    return message.Value;

                if (type == typeof(int))
                    return int.Parse(message.Value);

                // Commas are turned into dots first, so "1,5" reads as 1.5.
                if (type == typeof(float))
                    return float.Parse(message.Value.Replace(',', '.'), CultureInfo.InvariantCulture);

                if (type == typeof(bool))
                    return bool.Parse(message.Value);

                // Only string, int, float and bool are read back; other primitives such as double
                // or long throw.
                throw new NotImplementedException("There are currently no deserialization support for primitive type " + type.Name);
            }

            if (typeof(IList).IsAssignableFrom(type) && GetItemTypeFromArrayType(type) is Type itemType && !itemType.IsPrimitive && itemType != typeof(string))
            {
                // Newtonsoft first builds the whole list, which gives its length and the first
                // element's runtime type; qualifying entries are then replaced in place.
                IList list = _newtonsoftSerializer.FromJson(message.Value, type) as IList;

                if(list != null && list.Count > 0)
                {
                    Type elementType = list[0].GetType();
                    BindingFlags bFlags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
                    if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(elementType)
                        || elementType.GetFields(bFlags).Any(x => x.HasAttribute(typeof(SerializeField))))
                    {
                        // Each element's raw JSON is rewrapped in an envelope that names the first
                        // element's type and is deserialized recursively. Extra items beyond the
                        // list length are skipped.
                        List<string> serializedArrayItems = _newtonsoftSerializer.GetAllObjectJsonsInArray(message.Value);
                        for (int i = 0; i < serializedArrayItems.Count; i++)
                        {
                            if(i >= list.Count)
                                break;

                            string itemJson = serializedArrayItems[i];


                            SerializableMapEntityMessage serializableMessage = new SerializableMapEntityMessage
                            {
                                Type = elementType.AssemblyQualifiedName,
                                Value = itemJson
                            };

                            list[i] = Deserialize(_jsonSerializer.ToJson(serializableMessage));
                        }
                    }
                }

                return list;
            }

            // This order matches SerializeRaw, so each value is read by the serializer that wrote
            // it.
            if (OtherSerializerCanDoBetter(type))
            {
                return _newtonsoftSerializer.FromJson(message.Value, type);
            }

            return _jsonSerializer.FromJson(message.Value, type);
        }

        private bool OtherSerializerCanDoBetter(Type type)
        {
            return typeof(IEnumerable).IsAssignableFrom(type)
                || type == typeof(Vector2Int) || type == typeof(Vector3Int);
        }

        /// <summary>
        /// Returns the argument of the first IList&lt;&gt; interface found, for example Foo for
        /// List&lt;Foo&gt; or int for int[], and null for non-generic lists.
        /// </summary>
        private Type GetItemTypeFromArrayType(Type arrayType)
        {
            foreach (Type interfaceType in arrayType.GetInterfaces())
            {
                if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == typeof(IList<>))
                {
                    Type[] genericArguments = interfaceType.GetGenericArguments();
                    if (genericArguments.Length == 0)
                        return null;

                    return genericArguments[0];
                }
            }
            return null;
        }

        /// <summary>
        /// The items are already JSON, so {"a":1} and {"a":2} join into [{"a":1},{"a":2}].
        /// </summary>
        private string BuildJsonFromSerializedArray(List<string> serializedArrayItems)
        {
            // Build multidimensional Json array from items string.
            // These items could be any multidimensional array, or any unity utils class, etc...
            return "[" + string.Join(",", serializedArrayItems) + "]";
        }
    }
}
