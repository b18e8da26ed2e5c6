using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Fennelia.GameConfig
{
    /// <summary>
    /// The game configuration read from the JSON text asset "GameConfig" in Resources; a dotted key
    /// is a path of nested objects. A key that is not there gives the default value.
    /// </summary>
    public class GameConfig : IGameConfig
    {
        private readonly JObject _values = JObject.Parse(Resources.Load<TextAsset>(nameof(GameConfig)).text);

        public T GetValue<T>(string key, T defaultValue)
        {
            JToken value = _values.SelectToken(key);
            return value != null ? value.ToObject<T>() : defaultValue;
        }
    }
}
