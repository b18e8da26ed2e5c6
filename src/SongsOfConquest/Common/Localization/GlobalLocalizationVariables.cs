/*
 * Holds process-wide localization state: the selected language, English by default, and a handler
 * that stays null until assigned.
 */
using SongsOfConquest.Client;
using UnityEngine;

namespace SongsOfConquest.Common.Localization
{
    public static class GlobalLocalizationVariables
    {
        public static SystemLanguage SelectedLanguage { get; set; } = SystemLanguage.English;
        public static ILocalizationHandler LocalizationHandler { get; set; } = null;
    }
}
