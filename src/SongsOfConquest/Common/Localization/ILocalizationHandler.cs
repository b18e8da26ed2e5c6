/*
 * Gives text for localization keys in the current language, with plain, parameterized and plural
 * lookups. The Try variants take a defaultValue from the caller. SetCurrentLanguage returns a
 * bool, and OnLanguageChanged is a settable callback. Collecting missing translations can be
 * switched on and the results saved to a file.
 */
using System;
using System.Collections.Generic;
using Fennelia.Utilities;

namespace SongsOfConquest.Common.Localization
{
    public interface ILocalizationHandler
    {
        public Action OnLanguageChanged { get; set; }
        
        List<string> GetAllKeys(bool allowBuiltInKeys = true);
        ILanguageDefinition CurrentLanguage { get; }
        bool HasKey(string key);

        string GetText(string key);
        /// <summary>
        /// Takes a defaultValue, which GetText does not.
        /// </summary>
        string TryGetText(string key, string defaultValue);
        
        string TryGetText(string key, string defaultValue, params object[] parameters);
        string GetText(string key, params object[] parameters);
        string GetPluralText(string key, int count);
        string GetPluralText(string key, int count, params object[] parameters);
        
        string TryGetPluralText(string key, int count, string defaultValue);
        string TryGetPluralText(string key, int count, string defaultValue, params object[] parameters);

        string GetPluralTextGeneric(string key, int count, params object[] parameters);
        string GetPluralTextGeneric(string key, int count);
        string GetPluralTextGeneric(string key);

        string GetPluralTextGroup(string key, params object[] parameters);
        string GetPluralTextGroup(string key);

        bool SetCurrentLanguage(ILanguageDefinition languageDefinition);

        List<ILanguageDefinition> GetAllLanguages(ContentProfileType contentProfileType);

        bool IsCollectingMissingTranslations { get; }
        
        /// <summary>
        /// filePath defaults to null, so collection can be enabled without a path.
        /// SaveMissingTranslationsToFile takes its own path.
        /// </summary>
        public void EnableCollectingMissingTranslations(bool enable, string filePath = null);
        
        public void SaveMissingTranslationsToFile(string filePath);
    }
}
