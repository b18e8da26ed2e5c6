// Stand-in for I2.Loc.LocalizationManager: the current language and term lookups over the language sources (the "I2Languages" resource first).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public const string GlobalSourceName = "I2Languages";

        public delegate void OnLocalizeCallback();

        public static event OnLocalizeCallback OnLocalizeEvent;

        public static readonly List<LanguageSourceData> Sources = new List<LanguageSourceData>();

        private static bool s_Loaded;
        private static string s_Language = string.Empty;
        private static string s_LanguageCode = string.Empty;

        // The language's name; until set, the first language of the first source.
        public static string CurrentLanguage
        {
            get
            {
                EnsureLanguage();
                return s_Language;
            }
            set => SetLanguage(FindLanguage(l => string.Equals(l.Name, value, StringComparison.OrdinalIgnoreCase)));
        }

        // A code that no source has is ignored.
        public static string CurrentLanguageCode
        {
            get
            {
                EnsureLanguage();
                return s_LanguageCode;
            }
            set => SetLanguage(FindLanguage(l => string.Equals(l.Code, value, StringComparison.OrdinalIgnoreCase)));
        }

        // Adds the source of the Resources asset "I2Languages" if it is not there yet.
        public static void UpdateSources()
        {
            s_Loaded = true;
            LanguageSourceAsset asset = Resources.Load<LanguageSourceAsset>(GlobalSourceName);
            if (asset != null && asset.mSource != null && !Sources.Contains(asset.mSource))
            {
                Sources.Insert(0, asset.mSource);
            }
        }

        public static List<string> GetTermsList()
        {
            EnsureSources();
            var terms = new HashSet<string>();
            var list = new List<string>();
            foreach (LanguageSourceData source in Sources)
            {
                foreach (TermData term in source.mTerms)
                {
                    if (!string.IsNullOrEmpty(term?.Term) && terms.Add(term.Term))
                    {
                        list.Add(term.Term);
                    }
                }
            }
            return list;
        }

        public static TermData GetTermData(string term)
        {
            EnsureSources();
            foreach (LanguageSourceData source in Sources)
            {
                TermData data = source.GetTermData(term);
                if (data != null)
                {
                    return data;
                }
            }
            return null;
        }

        // The text, or null when the term has no text in that language.
        public static string GetTranslation(string Term, string overrideLanguage = null) =>
            TryGetTranslation(Term, out string text, overrideLanguage: overrideLanguage) ? text : null;

        // True when a source has a non-empty text for the term in the language (a name or code; the current one when null).
        // Right-to-left fixing and parameters are not applied: texts come back as stored.
        public static bool TryGetTranslation(string Term, out string Translation, bool FixForRTL = true, int maxLineLengthForRTL = 0,
            bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null,
            string overrideLanguage = null, bool allowLocalizedParameters = true)
        {
            EnsureSources();
            string language = overrideLanguage ?? CurrentLanguage;
            foreach (LanguageSourceData source in Sources)
            {
                Translation = source.GetTermData(Term)?.GetTranslation(source.GetLanguageIndex(language));
                if (!string.IsNullOrEmpty(Translation))
                {
                    return true;
                }
            }
            Translation = null;
            return false;
        }

        private static void EnsureSources()
        {
            if (!s_Loaded)
            {
                UpdateSources();
            }
        }

        private static void EnsureLanguage()
        {
            if (string.IsNullOrEmpty(s_Language))
            {
                LanguageData first = FindLanguage(l => true);
                s_Language = first?.Name ?? string.Empty;
                s_LanguageCode = first?.Code ?? string.Empty;
            }
        }

        private static LanguageData FindLanguage(Predicate<LanguageData> match)
        {
            EnsureSources();
            foreach (LanguageSourceData source in Sources)
            {
                LanguageData found = source.mLanguages.Find(l => l != null && match(l));
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // Raises OnLocalizeEvent when the language changes.
        private static void SetLanguage(LanguageData language)
        {
            EnsureLanguage();
            if (language == null || (language.Name == s_Language && language.Code == s_LanguageCode))
            {
                return;
            }
            s_Language = language.Name;
            s_LanguageCode = language.Code;
            OnLocalizeEvent?.Invoke();
        }
    }
}
