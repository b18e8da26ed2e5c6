/*
 * Extension methods that localize a key string in place by forwarding to an ILocalizationHandler's
 * GetText or GetPluralText.
 */
using I2.Loc;
using SongsOfConquest.Common.Localization;

namespace SongsOfConquest.Common.Localization
{
    public static class LocalizationStringExtensions
    {
        public static string Localize(this string key, ILocalizationHandler localizationHandler)
        {
            return localizationHandler.GetText(key);
        }

        public static string Localize(this string key, ILocalizationHandler localizationHandler, params object[] parameters)
        {
            return localizationHandler.GetText(key, parameters);
        }

        /// <summary>
        /// The key and count are passed unchanged; the handler chooses the plural form.
        /// </summary>
        public static string LocalizePlural(this string key, int count, ILocalizationHandler localizationHandler)
        {
            return localizationHandler.GetPluralText(key, count);
        }

        public static string LocalizePlural(this string key, int count, ILocalizationHandler localizationHandler, params object[] parameters)
        {
            return localizationHandler.GetPluralText(key, count, parameters);
        }
    }
}
