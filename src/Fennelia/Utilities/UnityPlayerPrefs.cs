/*
 * Forwards each IPlayerPrefs call to Unity's PlayerPrefs. Bools are mapped onto int storage, and a
 * float getter without a default is added.
 */
using UnityEngine;

namespace Fennelia.Utilities
{
    /// <summary>
    /// IPlayerPrefs over Unity's PlayerPrefs. Bools are stored as the ints 1 and 0.
    /// </summary>
    public class UnityPlayerPrefs : IPlayerPrefs
    {
        public bool HasKey(string key) => PlayerPrefs.HasKey(key);

        public int GetInt(string key, int defaultValue) => PlayerPrefs.GetInt(key, defaultValue);

        public void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);

        /// <summary>
        /// A missing key reads as 0.
        /// </summary>
        public float GetFloat(string key) => PlayerPrefs.GetFloat(key, 0f);

        public float GetFloat(string key, float defaultValue) => PlayerPrefs.GetFloat(key, defaultValue);

        public void SetFloat(string key, float value) => PlayerPrefs.SetFloat(key, value);

        public string GetString(string key, string defaultValue) => PlayerPrefs.GetString(key, defaultValue);

        public void SetString(string key, string value) => PlayerPrefs.SetString(key, value);

        /// <summary>
        /// The default becomes 1 or 0 before the lookup, so a missing key returns it unchanged. Any
        /// stored non-zero int, not only 1, reads as true.
        /// </summary>
        public bool GetBool(string key, bool defaultValue) => PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;

        /// <summary>
        /// Because a bool is stored as an int, GetInt on the same key returns 1 or 0.
        /// </summary>
        public void SetBool(string key, bool value) => PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
