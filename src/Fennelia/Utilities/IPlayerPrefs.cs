/*
 * Stores preferences as key-value pairs of ints, floats, strings and bools. Every getter except
 * the single-argument GetFloat takes a default that it returns when the key is absent.
 */
namespace Fennelia.Utilities
{
    public interface IPlayerPrefs
    {
        bool HasKey(string key);
        int GetInt(string key, int defaultValue);
        void SetInt(string key, int value);
        float GetFloat(string key);
        float GetFloat(string key, float defaultValue);
        void SetFloat(string key, float value);
        string GetString(string key, string defaultValue);
        void SetString(string key, string value);
        bool GetBool(string key, bool defaultValue);
        void SetBool(string key, bool value);
    }
}
