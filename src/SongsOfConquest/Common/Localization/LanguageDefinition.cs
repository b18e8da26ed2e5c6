/*
 * Serialized asset that describes one selectable language: its code, Unity system language,
 * content profile and display names. The code drives the culture used for formatting and dates.
 * The I2 name is the language name the handler passes to both text sources.
 */
using System;
using System.Linq;
using Fennelia.Utilities;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.Common.Utilities;
using UnityEngine;

namespace SongsOfConquest.Common.Localization
{
    [CreateAssetMenu(fileName = "LanguageDefinition", menuName = "Commanders/Localization/Language definition", order = 0)]
    public class LanguageDefinition : ManifestableObject, ILanguageDefinition
    {
        [SerializeField] private LanguageType _type;
        [SerializeField] private ContentProfileType _contentProfile = ContentProfileType.All;
        [SerializeField] private bool _usesSystemLanguage = true;
        [SerializeField] private SystemLanguage _language = SystemLanguage.English;
        [SerializeField] private string _languageName = "English";
        [SerializeField] private string _languageCode = "en";
        
        public LanguageType Type => _type;
        public ContentProfileType ContentProfile => _contentProfile;
        public SystemLanguage Language => _language;
        
        public string I2LanguageName {
            get
            {
                // For system-language entries the name comes from the enum, except three languages
                // renamed to match I2 names; custom entries use _languageName.
                if (_usesSystemLanguage)
                {
                    switch (_language)
                    {
                        case SystemLanguage.ChineseSimplified: return "Chinese (Simplified)";
                        case SystemLanguage.Portuguese: return "Portuguese (Brazil)";
                        case SystemLanguage.ChineseTraditional: return "Chinese (Taiwan)";
                        default: return _language.ToString();
                    }
                }
                return _languageName;
            }
        }

        public string LanguageCode => _languageCode;

        /// <summary>
        /// System-language entries take the culture's native name, and custom ones take the
        /// serialized name. The first character is upper-cased, so "français" becomes "Français".
        /// </summary>
        public string NativeName() {
            var useName = _languageName;

            if (_usesSystemLanguage) {
                useName = GetCultureInfo().NativeName;
            }
            
            if (string.IsNullOrEmpty(useName)) {
                return "Unknown Native Name";
            }

            var first = useName.First();
            return char.ToUpper(first) + useName.Substring(1);
        }

        public System.Globalization.CultureInfo GetCultureInfo() {
            // An unknown or invalid code falls back to the "en" culture instead of throwing.
            try {
                return System.Globalization.CultureInfo.GetCultureInfo(_languageCode);
            } catch (Exception) {
                return System.Globalization.CultureInfo.GetCultureInfo("en");
            }
        }

        public System.Globalization.DateTimeFormatInfo DateFormat { get { return GetCultureInfo().DateTimeFormat; } }
    }
}
