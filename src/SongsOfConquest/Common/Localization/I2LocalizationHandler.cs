/*
 * Resolves localization keys to display text for the current language from two sources: mod texts
 * in the localization manifest and the I2 term database. Results are formatted with SmartFormat in
 * the current culture. The constructor picks a starting language from the saved prefs, then the
 * platform language, then English. It remembers an unmatched saved code so that a mod language
 * added later through OnLanguageAdded can take over. Plural, group and Try variants resolve found
 * keys through the public GetText, which applies the manifest's missing-translation method. Misses
 * can be collected and written to a file, and Dispose clears the global handler reference and
 * detaches the manifest events.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Bitwave.Platform;
using I2.Loc;
using Fennelia.Utilities;
using SmartFormat;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.SocialPlatforms;
using UnityEngine;
using Zenject;

namespace SongsOfConquest.Common.Localization
{
    public class I2LocalizationHandler : ILocalizationHandler, IDisposable
    {
        /// <summary>
        /// Raised after a switch through the public setter or to a late-added mod language, and
        /// also when mod texts change, forwarded from the manifest's OnChanged.
        /// </summary>
        public Action OnLanguageChanged  { get; set; }

        private const string CurrentLanguagePrefsKey = "ILocalizationHandler.CurrentLanguage";

        private readonly ILanguageManifest _languageManifest;
        private readonly ILocalizationManifest _localizationManifest;
        private readonly IPlayerPrefs _playerPrefs;
        private readonly IClientSettings _clientSettings;
        private readonly PlatformInformation _platformInformation;
        private readonly IPlatformManager _platformManager;
        private ILanguageDefinition _currentLanguage = null!;
        private CultureInfo _currentCultureInfo = null!;

        /// <summary>
        /// Passed by the overloads that take no parameters; its zero length makes the private
        /// GetText return the raw translation without running SmartFormat.
        /// </summary>
        private object[] _placeholderParams = Array.Empty<object>();
        private bool _collectMissingTranslations;
        /// <summary>
        /// Maps each missing key to its report line; only the first miss per key is kept.
        /// </summary>
        private Dictionary<string, string> _missingTranslations = new Dictionary<string, string>();
        private ILocalizationProvider _i2Provider;
        private string? _missingTranslationsFilePath;

        /// <summary>
        /// Mod keys come first. With allowBuiltInKeys the I2 terms are appended without removing
        /// keys present in both, so a key can appear twice.
        /// </summary>
        public List<string> GetAllKeys(bool allowBuiltInKeys) {
            var result = new List<string>();
            result.AddRange(_localizationManifest.GetAllKeys());
            if (allowBuiltInKeys) {
                result.AddRange(_i2Provider.GetAllKeys());
            }

            return result;
        }

        [Inject]
        public I2LocalizationHandler(ILanguageManifest languageManifest, 
            ILocalizationManifest localizationManifest,
            IPlayerPrefs playerPrefs,
            IClientSettings clientSettings,
            PlatformInformation platformInformation,
            IPlatformManager platformManager) {
            _languageManifest = languageManifest;
            _localizationManifest = localizationManifest;
            _playerPrefs = playerPrefs;
            _clientSettings = clientSettings;
            _platformInformation = platformInformation;
            _platformManager = platformManager;
            _i2Provider = new I2LocalizationProvider();

            // Registers this instance globally; Dispose resets it to null.
            GlobalLocalizationVariables.LocalizationHandler = this;
            
            _localizationManifest.OnChanged += HandleLocalizationManifestChanged;

            // Sets English first so the language and culture fields hold a value before
            // InitializeLanguage picks the real one.
            _currentLanguage = _languageManifest.GetForSystemLanguage(SystemLanguage.English);
            _currentCultureInfo = _currentLanguage.GetCultureInfo();

            // Subscribed before InitializeLanguage sets _lookingForLanguage, so a mod language
            // that arrives later with the saved code is switched to.
            _languageManifest.OnLanguageAdded += HandleLanguageAdded;
            
            InitializeLanguage();
        }
        
        /// <summary>
        /// The code comparison here is exact and case-sensitive, unlike GetForLanguageCode.
        /// Switching from this handler raises OnLanguageChanged.
        /// </summary>
        private void HandleLanguageAdded(ILanguageDefinition definition)
        {
            if (string.IsNullOrEmpty(_lookingForLanguage)) {
                return;
            }

            if (definition.LanguageCode != _lookingForLanguage) {
                return;
            }
            
            SetCurrentLanguage(definition, true);
        }

        private void HandleLocalizationManifestChanged()
        {
            OnLanguageChanged?.Invoke();
        }

        /// <summary>
        /// Saved language code that was not found or not allowed at startup; empty means nothing is
        /// pending.
        /// </summary>
        private string _lookingForLanguage = string.Empty;

        /// <summary>
        /// Order of preference is saved code, then platform language, then English, and none of
        /// these raise OnLanguageChanged. SetCurrentLanguage saves whatever code it applies, so a
        /// fallback overwrites the saved pref. The wanted code still survives in
        /// _lookingForLanguage for HandleLanguageAdded.
        /// </summary>
        private void InitializeLanguage() {
            var languageSet = false;

            if (_playerPrefs.HasKey(CurrentLanguagePrefsKey))
            {
                var playerPrefString = _playerPrefs.GetString(CurrentLanguagePrefsKey, "");
                var playerPrefLanguage = _languageManifest.GetForLanguageCode(playerPrefString);
                if (playerPrefLanguage != null && SetCurrentLanguage(playerPrefLanguage, false)) {
                    languageSet = true;
                }
                else {
                    // Also reached when the saved language exists but lies outside the debug
                    // content profile.
                    _lookingForLanguage = playerPrefString;
                }
            }

            if (languageSet != true) {
                var unityLang = PlatformLanguageUtility.ToUnityLanguage(_platformManager.PlatformLanguage);
                var defaultPlatformLanguage = _languageManifest.GetForSystemLanguage(unityLang);

                if (defaultPlatformLanguage == null || !SetCurrentLanguage(defaultPlatformLanguage, false))
                {
                    SetCurrentLanguage(_languageManifest.GetForSystemLanguage(SystemLanguage.English), false);
                }
            }
        }

        public ILanguageDefinition CurrentLanguage
        {
            get { return _currentLanguage; }
        }

        public string GetText(string key) {
            return GetText(key, _placeholderParams);
        }

        public string GetPluralText(string key, int count) {
            return GetPluralText(key, count, _placeholderParams);
        }

        public string GetPluralText(string key, int count, params object[] parameters) {
            // Example: for key "Unit" and a plural form value F for this count, the term "Unit_F"
            // is tried first. If neither source has it, the base key is used.
            var pluralValue = PluralFormUtility.GetPluralForm(CurrentLanguage.LanguageCode, count);
            var pluralKey = String.Format("{0}_{1}", key, pluralValue);

            if (HasKey(pluralKey)) {
                return GetText(pluralKey, parameters);
            }

            return GetText(key, parameters);
        }

        /// <summary>
        /// Only the base key is checked, and the count is recorded with the miss. The default value
        /// is returned as is, without formatting.
        /// </summary>
        public string TryGetPluralText(string key, int count, string defaultValue) {
            var hasKey = HasKey(key);

            if (!hasKey) {
                StoreMissingTranslation(key, count, null);
            }

            return hasKey ? GetPluralText(key, count) : defaultValue;
        }

        /// <summary>
        /// Unlike the three-argument form, the default value here is run through SmartFormat with
        /// the parameters in the current culture.
        /// </summary>
        public string TryGetPluralText(string key, int count, string defaultValue, params object[] parameters) {
            var hasKey = HasKey(key);

            if (!hasKey)
            {
                StoreMissingTranslation(key, count, parameters);
            }
            return hasKey ? GetPluralText(key, count, parameters) : Smart.Format(_currentCultureInfo, defaultValue, parameters);
        }

        public string GetPluralTextGroup(string key) {
            return GetPluralTextGroup(key, _placeholderParams);
        }

        public string GetPluralTextGroup(string key, params object[] parameters) {
            // A "_Group" term takes priority; otherwise count 999 selects the language's form for
            // large amounts.
            var groupKey = key + "_Group";
            if (HasKey(groupKey)) {
                return GetText(groupKey, parameters);
            }

            return GetPluralText(key, 999, parameters);
        }
        
        public string GetPluralTextGeneric(string key) {
            return GetPluralTextGeneric(key, 999, _placeholderParams);
        }
        
        public string GetPluralTextGeneric(string key, int count) {
            return GetPluralTextGeneric(key, count, _placeholderParams);
        }

        /// <summary>
        /// The plural-suffixed key is only used when count is exactly 1. Any other count, including
        /// the default 999, reads the base key.
        /// </summary>
        public string GetPluralTextGeneric(string key, int count, params object[] parameters) {
            var pluralValue = PluralFormUtility.GetPluralForm(CurrentLanguage.LanguageCode, count);
            var pluralKey = String.Format("{0}_{1}", key, pluralValue);

            if (count == 1 && HasKey(pluralKey)) {
                return GetText(pluralKey, parameters);
            }

            return GetText(key, parameters);
        }
        
        public string TryGetText(string key, string defaultValue) {
            var hasKey = HasKey(key);
            if (!hasKey)
            {
                // -1 marks the miss as non-plural, so no amount is appended to its report line.
                StoreMissingTranslation(key, -1, null);
            }
            return hasKey ? GetText(key) : defaultValue;
        }

        public string TryGetText(string key, string defaultValue, params object[] parameters) {
            var hasKey = HasKey(key);
            if (!hasKey)
            {
                StoreMissingTranslation(key, -1, parameters);
            }
            return hasKey ? GetText(key, parameters) : Smart.Format(_currentCultureInfo, defaultValue, parameters);
        }

        /// <summary>
        /// A null, empty or whitespace-only translation counts as missing and is recorded before
        /// the fallback. FallbackOnLanguage looks the key up once more in the manifest's fallback
        /// language and uses the key itself if that result is also empty. UseTerm shows the key,
        /// and any other method value throws.
        /// </summary>
        public string GetText(string key, params object[] parameters) {
            var translation = GetText(key, CurrentLanguage?.I2LanguageName, parameters);

            if (string.IsNullOrEmpty(translation) || string.IsNullOrEmpty(translation.Trim()))
            {
                StoreMissingTranslation(key, -1, parameters);

                switch (_languageManifest.MissingTranslationMethod)
                {
                    case MissingTranslationMethod.FallbackOnLanguage:
                        // Only an empty result falls back to the key here; a whitespace-only
                        // fallback text is returned as is.
                        translation = GetText(key, _languageManifest.MissingTranslationLanguage.I2LanguageName, parameters);
                        if (string.IsNullOrEmpty(translation))
                        {
                            translation = key;
                        }
                        break;
                    case MissingTranslationMethod.UseTerm:
                        translation = key;
                        break;
                    default:
                        throw new InvalidOperationException(
                            $"Cannot use missing translation method for {_languageManifest.MissingTranslationMethod}. Needs Code!");
                }
            }

            return translation;
        }

        private string GetText(string key, string language, params object[] parameters)
        {
            string translation = null;
            var foundInLocManifest = _localizationManifest.TryGetText(key, language, out var locManifestText);
            var foundInI2Provider = _i2Provider.TryGetText(key, language, out var i2ProviderText);

            // When unrestricted content is not allowed and both sources have the key, the I2 text
            // wins. In every other case a found mod text wins over I2.
            if (!_platformInformation.CanPlayWithUnrestrictedContent() && foundInI2Provider && foundInLocManifest) {
                translation = i2ProviderText;
            } else if (!foundInLocManifest && !foundInI2Provider && !string.IsNullOrEmpty(locManifestText)) {
                translation = locManifestText;
            } else if (foundInLocManifest) {
                translation = locManifestText;
            } else if (foundInI2Provider) {
                translation = i2ProviderText;
            } else {
                // An empty result makes the public GetText treat the key as missing.
                return string.Empty;
            }

            // An empty array skips formatting, while a null array still goes through SmartFormat.
            if (parameters != null && parameters.Length <= 0) {
                return translation;
            }

            try {
                translation = Smart.Format(_currentCultureInfo, translation, parameters);
            } catch (Exception ex) {
                Debug.LogWarning("Failed to format language value with key:" + key + ". value:" + translation +
                                 ". Error:" + ex.Message);
            }

            return translation;
        }

        public bool SetCurrentLanguage(ILanguageDefinition languageDefinition) {
            return SetCurrentLanguage(languageDefinition, true);
        }

        /// <summary>
        /// Returns false for null and for languages excluded by the debug content profile, leaving
        /// the current language untouched. On success it updates, in order, I2's current language
        /// code, the culture used for formatting, the global selected language and the saved pref.
        /// It then raises OnLanguageChanged only when invokeHandler is set.
        /// </summary>
        private bool SetCurrentLanguage(ILanguageDefinition definition, bool invokeHandler) {
            if (definition == null) {
                return false;
            }

            if (!_clientSettings.Debug.ContentProfile.IsIncludedInProfile(definition.ContentProfile)) {
                return false;
            }

            LocalizationManager.CurrentLanguageCode = definition.LanguageCode;
            _currentLanguage = definition;
            _currentCultureInfo = _currentLanguage.GetCultureInfo();
            
            GlobalLocalizationVariables.SelectedLanguage = definition.Language;
            
            _playerPrefs.SetString(CurrentLanguagePrefsKey, definition.LanguageCode);

            // SmartFormat 3 takes the plural and time language from the culture that each
            // Smart.Format call passes as its provider.
            
            if (invokeHandler) {
                OnLanguageChanged.SafeInvoke();
            }

            return true;
        }

        public List<ILanguageDefinition> GetAllLanguages(ContentProfileType contentProfileType)
        {
            return _languageManifest.GetAllForProfile(contentProfileType).ToList();
        }

        /// <summary>
        /// True if either source has the key, whether or not the current language has a text for
        /// it.
        /// </summary>
        public bool HasKey(string key)
        {
            return _localizationManifest.HasKey(key) || _i2Provider.HasKey(key);
        }

        public bool IsCollectingMissingTranslations => _collectMissingTranslations;
        
        /// <summary>
        /// The path is stored even when disabling. Disabling drops everything collected so far.
        /// Enabling with a path writes the file at once from what is already collected.
        /// </summary>
        public void EnableCollectingMissingTranslations(bool enable, string? filePath = null)
        {
            _missingTranslationsFilePath = filePath;
            _collectMissingTranslations = enable;
            if (!enable) {
                _missingTranslations.Clear();
            } else if (!string.IsNullOrEmpty(_missingTranslationsFilePath)) {
                SaveMissingTranslationsToFile(filePath);
            }
        }

        /// <summary>
        /// Example: key "Units/Archer" with parameters (3, null) and amount 2 gives the line
        /// "Units/Archer (params: 3, null) (Plural, amount asked:2)".
        /// </summary>
        private void StoreMissingTranslation(string key, int pluralAmount, params object[] parameters)
        {
            if (!_collectMissingTranslations)
            {
                return;
            }

            if (string.IsNullOrEmpty(key) || _missingTranslations.ContainsKey(key))
            {
                return;
            }

            var value = key;
            if (parameters is {Length: > 0 })
            {
                value += " (params: ";
                for (int i = 0; i < parameters.Length; i++)
                {
                    var param = parameters[i];

                    if (param == null) {
                        value += $"null";
                    }
                    else {
                        value += $"{param}";
                    }

                    if (i < parameters.Length - 1)
                    {
                        value += ", ";
                    }
                }
                value += ")";
            }

            if (pluralAmount != -1) {
                value += String.Format(" (Plural, amount asked:{0})", pluralAmount);
            }

            _missingTranslations.Add(key, value);

            // Each new miss rewrites the whole file. After one failed write the path is dropped,
            // and misses stay only in memory until SaveMissingTranslationsToFile is called.
            try {
                if (!string.IsNullOrEmpty(_missingTranslationsFilePath)) {
                    SaveMissingTranslationsToFile(_missingTranslationsFilePath);
                }
            } catch (Exception) {
                Debug.LogError("Failed to continously store missing translations to file!. Aborting. You will have to use SaveMissingTranslationsToFile instead.");
                _missingTranslationsFilePath = null;
            }
        }

        public void SaveMissingTranslationsToFile(string filePath) {
            if (!_collectMissingTranslations) {
                throw new InvalidOperationException("Missing translation collection is not enabled! You need to enable it first. ");
            }
            
            // Keys containing "/" go to the likely group unless they start with "Bacterias/"; all
            // other keys go to the unlikely group. The report lines, not the keys, are sorted and
            // written.
            var likelyMissing = _missingTranslations.Where(x => x.Key.Contains("/") && !x.Key.StartsWith("Bacterias/")).Select(x => x.Value).ToList();
            var maybeMissing  = _missingTranslations.Where(x => !x.Key.Contains("/") || x.Key.StartsWith("Bacterias/")).Select(x => x.Value).ToList();
            likelyMissing.Sort();
            maybeMissing.Sort();
            var results = new List<string>();
            if (likelyMissing.Count > 0) {
                results.Add("LIKELY to be missing translations:");
                results.Add(string.Empty);
                results.AddRange(likelyMissing);

                // Five blank lines separate the two sections.
                for (int i = 0;i < 5;i++) {
                    results.Add(string.Empty);
                }
            }

            if (maybeMissing.Count > 0) {
                results.Add("NOT LIKELY to be missing translations:");
                results.Add(string.Empty);
                results.AddRange(maybeMissing);
            }
            
            // Overwrites any existing file; with no misses it writes an empty file.
            File.WriteAllLines(filePath, results);
        }

        public void Dispose() {
            GlobalLocalizationVariables.LocalizationHandler = null;
            _languageManifest.OnLanguageAdded -= HandleLanguageAdded;

            _localizationManifest.OnChanged -= HandleLocalizationManifestChanged;
        }
    }

    /// <summary>
    /// Thin adapter over I2's static LocalizationManager, so it reads whatever I2 data is loaded.
    /// </summary>
    public class I2LocalizationProvider : ILocalizationProvider {
        public List<string> GetAllKeys() {
            return LocalizationManager.GetTermsList();
        }

        public bool HasKey(string key) {
            // A key counts as present when I2 returns term data for it, whether or not any
            // language has text.
            return LocalizationManager.GetTermData(key) != null;
        }

        public bool TryGetText(string key, string language, out string text) {
            return LocalizationManager.TryGetTranslation(key, out text, true, 0, true, false, null, language, true);
        }
    }
}
