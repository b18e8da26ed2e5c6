/*
 * Holds the known language definitions and looks them up by id, language code, Unity system
 * language or content profile. Mod languages are added through TryAddFromMod, which returns a bool
 * and gives out a language name, and ClearMods removes them. The manifest also states how missing
 * translations are handled and which language they use.
 */
using System;
using Fennelia.Utilities;
using UnityEngine;

namespace SongsOfConquest.Common.Localization
{
    /// <summary>
    /// FallbackOnLanguage is zero, so it is this enum's default value.
    /// </summary>
    public enum MissingTranslationMethod
    {
        FallbackOnLanguage    = 0,
        UseTerm              = 1
    }

    public interface ILanguageManifest
    {
        ILanguageDefinition[] All { get; }
        ILanguageDefinition GetDefinition(ushort id);
        ILanguageDefinition GetForLanguageCode(string languageCode);
        ILanguageDefinition GetForSystemLanguage(SystemLanguage language);
        ILanguageDefinition[] GetAllForProfile(ContentProfileType contentProfileType);
        MissingTranslationMethod MissingTranslationMethod { get; }
        ILanguageDefinition MissingTranslationLanguage { get; }
        Action<ILanguageDefinition> OnLanguageAdded { get; set; }

        void ClearMods();
        bool TryAddFromMod(ILanguageDefinition definition, out string languageName);
    }
}
