/*
 * Turns objects into JSON strings and back. The class constraint on Deserialize limits it to
 * reference types.
 */
using System;

namespace SongsOfConquest.Common.Map
{
    public interface IObjectSerializer
    {
        string Serialize(Type objType, string json);
        string Serialize(object obj);
        string SerializeRaw(object obj);

        T Deserialize<T>(string json) where T : class;
    }
}
