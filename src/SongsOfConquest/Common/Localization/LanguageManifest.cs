/*
 * ScriptableObject that lists the built-in language definitions, the languages registered by mods
 * at runtime, and the policy for missing translations. Every lookup runs over All, which rebuilds
 * an array of asset languages followed by mod languages, so built-in entries win FirstOrDefault
 * matches. A new mod language is rejected when its I2 name or code is taken, and accepted ones are
 * announced through OnLanguageAdded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennelia.Utilities;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.Common.Utilities;
using UnityEngine;

namespace SongsOfConquest.Common.Localization
{
    [CreateAssetMenu(fileName = "LanguageManifest", menuName = "Commanders/Localization/Language manifest", order = 0)]
    public class LanguageManifest : AbstractManifest<LanguageDefinition>, ILanguageManifest
    {
        [SerializeField] private MissingTranslationMethod _missingTranslationMethod;
        [SerializeField] private LanguageId _missingTranslationLanguage = LanguageId.English;

        private List<ILanguageDefinition> _modLanguages = new List<ILanguageDefinition>();
        
        public ILanguageDefinition[] All
        {
            get
            {
                var result = new List<ILanguageDefinition>(_objects);
                result.AddRange(_modLanguages);
                
                return result.ToArray();
            }
        }

        public ILanguageDefinition GetDefinition(ushort id)
        {
            // Single throws when no definition, or more than one, has this id.
            return this.All.Single(x => x.Id == id);
        }

        public ILanguageDefinition GetForLanguageCode(string languageCode) {
            // Case-insensitive match; languageCode must not be null.
            return this.All.FirstOrDefault(x => x.LanguageCode.ToLower() == languageCode.ToLower());
        }

        public ILanguageDefinition GetForSystemLanguage(SystemLanguage language) {
            return this.All.FirstOrDefault(x => x.Language == language);
        }
        
        public ILanguageDefinition[] GetAllForProfile(ContentProfileType contentProfileType) {
            return this.All.Where(x => contentProfileType.IsIncludedInProfile(x.ContentProfile)).ToArray();
        }

        public MissingTranslationMethod MissingTranslationMethod => _missingTranslationMethod;
        public ILanguageDefinition MissingTranslationLanguage
        {
            get
            {
                if (this.MissingTranslationMethod != MissingTranslationMethod.FallbackOnLanguage)
                {
                    return null;
                }
                // The LanguageId value is used as the definition id, so the enum values must
                // match the definition ids.
                return this.GetDefinition((ushort)_missingTranslationLanguage);
            }
        }

        public Action<ILanguageDefinition>? OnLanguageAdded { get; set; }

        /// <summary>
        /// Removes mod languages without raising any event.
        /// </summary>
        public void ClearMods() {
            _modLanguages.Clear();
        }
        
        /// <summary>
        /// Checks each existing language, built-in or mod, for an equal I2 name or code; on a clash
        /// it returns false with the existing language's name. On success the definition joins the
        /// mod list and the event fires, which lets the handler switch to a pending saved language.
        /// </summary>
        public bool TryAddFromMod(ILanguageDefinition definition, out string languageName) {
            foreach (var x in this.All) {
                if (x.I2LanguageName == definition.I2LanguageName) {
                    languageName = x.I2LanguageName;
                    return false;
                }

                if (x.LanguageCode == definition.LanguageCode) {
                    languageName = x.I2LanguageName;
                    return false;
                }
            }

            _modLanguages.Add(definition);
            
            OnLanguageAdded?.Invoke(definition);
            
            languageName = definition.I2LanguageName;
            return true;
        }
    }
}
