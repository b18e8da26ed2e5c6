/*
 * A source of localization keys. TryGetText returns the text for a key and language through an out
 * parameter.
 */
using System.Collections.Generic;

namespace SongsOfConquest.Common.Localization
{
    public interface ILocalizationProvider
    {
        List<string> GetAllKeys();
        public bool HasKey(string key);
        public bool TryGetText(string key, string language, out string text);
    }
}
