// Stand-in for I2 Localization's data: a source of languages and terms (one text per language), kept in a ScriptableObject asset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    [Serializable]
    public class LanguageData
    {
        public string Name;
        public string Code;
    }

    [Serializable]
    public class TermData
    {
        public string Term;
        // One text per language, in the order of the source's mLanguages.
        public string[] Languages = new string[0];

        public string GetTranslation(int languageIndex) =>
            Languages != null && languageIndex >= 0 && languageIndex < Languages.Length ? Languages[languageIndex] : null;
    }

    [Serializable]
    public class LanguageSourceData
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        public List<TermData> mTerms = new List<TermData>();

        private Dictionary<string, TermData> _dictionary;
        private int _dictionaryCount = -1;

        public TermData GetTermData(string term)
        {
            if (string.IsNullOrEmpty(term))
            {
                return null;
            }
            if (_dictionary == null || _dictionaryCount != mTerms.Count)
            {
                UpdateDictionary();
            }
            return _dictionary.TryGetValue(term, out TermData data) ? data : null;
        }

        public void UpdateDictionary()
        {
            _dictionary = new Dictionary<string, TermData>(StringComparer.Ordinal);
            foreach (TermData t in mTerms)
            {
                if (t != null && !string.IsNullOrEmpty(t.Term))
                {
                    _dictionary[t.Term] = t;
                }
            }
            _dictionaryCount = mTerms.Count;
        }

        // Matches a language by name, then by code, ignoring case; -1 when the source lacks it.
        public int GetLanguageIndex(string language)
        {
            int index = mLanguages.FindIndex(l => string.Equals(l.Name, language, StringComparison.OrdinalIgnoreCase));
            return index >= 0 ? index : mLanguages.FindIndex(l => string.Equals(l.Code, language, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class LanguageSourceAsset : ScriptableObject
    {
        public LanguageSourceData mSource = new LanguageSourceData();
    }
}
