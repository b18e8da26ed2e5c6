/*
 * Converts objects to JSON text and back, by a generic type or by a runtime Type.
 */
using System;

namespace Fennelia.Utilities
{
    public interface IJsonSerializer
    {
        string ToJson(object obj);
        T FromJson<T>(string json);
        object FromJson(string json, Type type);
    }
}
