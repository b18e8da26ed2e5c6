// Stand-in for UnityEngine.PlayerPrefs: typed key/value settings kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        private static readonly object Lock = new object();
        private static Dictionary<string, object> _values;
        private static string _loadedPath;

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static bool HasKey(string key)
        {
            lock (Lock)
            {
                return Values().ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (Lock)
            {
                if (Values().Remove(key))
                {
                    Write();
                }
            }
        }

        public static void DeleteAll()
        {
            lock (Lock)
            {
                Values().Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (Lock)
            {
                Values();
                Write();
            }
        }

        // A value stored under another type reads as the default, as in Unity.
        private static T Get<T>(string key, T defaultValue)
        {
            lock (Lock)
            {
                return Values().TryGetValue(key, out object value) && value is T typed ? typed : defaultValue;
            }
        }

        private static void Set(string key, object value)
        {
            lock (Lock)
            {
                Values()[key] = value;
                // Every change is written to the file at once, including those from DeleteKey and
                // DeleteAll. Unity keeps changes in memory and writes them on Save or when the
                // application quits.
                Write();
            }
        }

        // Loads the file on first use and again whenever persistentDataPath has moved.
        private static Dictionary<string, object> Values()
        {
            string path = Path.Combine(Application.persistentDataPath, FileName);
            if (_values != null && path == _loadedPath)
            {
                return _values;
            }
            _loadedPath = path;
            _values = new Dictionary<string, object>();
            if (File.Exists(path))
            {
                Dictionary<string, object> raw = null;
                try
                {
                    raw = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path));
                }
                catch (JsonException e)
                {
                    // A damaged file starts the settings afresh, as a lost preferences file would.
                    Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message);
                }
                foreach (KeyValuePair<string, object> pair in raw ?? new Dictionary<string, object>())
                {
                    // JSON integers come back as long and reals as double.
                    _values[pair.Key] = pair.Value switch
                    {
                        long l => (int)l,
                        double d => (float)d,
                        _ => pair.Value?.ToString()
                    };
                }
            }
            return _values;
        }

        private static void Write()
        {
            File.WriteAllText(_loadedPath, JsonConvert.SerializeObject(_values, Formatting.Indented));
        }
    }
}
