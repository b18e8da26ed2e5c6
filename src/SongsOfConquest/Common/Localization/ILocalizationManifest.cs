/*
 * A localization provider that also accepts mod keys per language, can clear them, and lists its
 * languages.
 */
using System;

namespace SongsOfConquest.Common.Localization
{
    public interface ILocalizationManifest: ILocalizationProvider
    {
        Action OnChanged { get; set; }
        void ClearModLocalizations();
        void AddModKey(string language, string key, string text);
        string[] Languages { get; }
    }
}
