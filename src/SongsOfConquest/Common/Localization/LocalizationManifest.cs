/*
 * Holds localization texts added by mods, keyed by language name and then by key, and serves them
 * as a localization source. AddModKey only marks the data dirty. Tick, run each frame through
 * Zenject's ITickable, raises OnChanged once for any number of additions since the last tick.
 * Lookups fall back to the English table and signal that fallback by returning false with the text
 * filled in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace SongsOfConquest.Common.Localization
{
    public class LocalizationManifest : ILocalizationManifest, ILocalizationProvider, ITickable
    {
        public Action OnChanged  { get; set; }
        
        private const string English = "English";
        
        /// <summary>
        /// Union of keys across all mod languages. HasKey answers from this list, so a key counts
        /// as present even if only one language has it.
        /// </summary>
        private readonly List<string> _modKeys = new List<string>();
        private bool _isDirty;

        private readonly Dictionary<string, Language> _modLanguages = new Dictionary<string, Language>();
        
        /// <summary>
        /// Does not set the dirty flag, so clearing alone raises no OnChanged.
        /// </summary>
        public void ClearModLocalizations() {
            _modLanguages.Clear();
            _modKeys.Clear();
        }

        private class Language {
            public readonly Dictionary<string, string> Texts = new Dictionary<string, string>();
        }

        public void AddModKey(string language, string key, string text)
        {
            Language useLanguage;
            if (!_modLanguages.TryGetValue(language, out useLanguage)) {
                useLanguage = new Language();
                _modLanguages.Add(language, useLanguage);
            }

            if (useLanguage.Texts.ContainsKey(key)) {
                useLanguage.Texts[key] = text;
            } else {
                useLanguage.Texts.Add(key, text);
            }

            if (!_modKeys.Contains(key)) {
                _modKeys.Add(key);
            }
        
            _isDirty = true;
        }

        public string[] Languages => _modLanguages.Keys.ToArray();

        public List<string> GetAllKeys() {
            return _modKeys;
        }

        public bool HasKey(string key) {
            return _modKeys.Contains(key);
        }

        private bool FalseReturn(out string text) {
            text = string.Empty;
            return false;
        }
        
        /// <summary>
        /// Example: for a key added only for "English" and asked for "French", the French table is
        /// missing. The call recurses with English as a fallback, fills in the English text and
        /// returns false. Asked for "English", it returns true.
        /// </summary>
        public bool TryGetText(string key, string language, out string text) {
            return TryGetText(key, language, out text, false);
        }
        
        private bool TryGetText(string key, string language, out string text, bool isFallback) {
            if (!this.HasKey(key)) {
                return this.FalseReturn(out text);
            }

            // A missing language table and a missing key both fall back to English once; English
            // itself ends the recursion.
            if (!_modLanguages.ContainsKey(language)) {
                if (language == English) {
                    return this.FalseReturn(out text);
                }
                return this.TryGetText(key, English, out text, true);
            }
            
            var supportedLanguage = _modLanguages[language];
            
            if (!supportedLanguage.Texts.ContainsKey(key)) {
                if (language == English) {
                    return this.FalseReturn(out text);
                }
                return this.TryGetText(key, English, out text, true);
            }

            text = supportedLanguage.Texts[key];
            return !isFallback;
        }
        
        public void Tick() {
            if (!_isDirty) {
                return;
            }
            
            this.OnChanged?.Invoke();
            _isDirty = false;
        }
    }
}
