using System;
using UnityEngine;

namespace Fennelia.Utilities
{
    /// <summary>
    /// IJsonSerializer over Unity's JsonUtility: public and [SerializeField] fields, as the engine serializes them.
    /// </summary>
    public class UnityJsonSerializer : IJsonSerializer
    {
        public string ToJson(object obj)
        {
            return JsonUtility.ToJson(obj);
        }

        public T FromJson<T>(string json)
        {
            return JsonUtility.FromJson<T>(json);
        }

        public object FromJson(string json, Type type)
        {
            return JsonUtility.FromJson(json, type);
        }
    }
}
