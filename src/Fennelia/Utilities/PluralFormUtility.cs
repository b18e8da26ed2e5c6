/*
 * Picks a plural form index from the language part of a code and the absolute value of the count,
 * with one rule per group of languages.
 */
namespace Fennelia.Utilities
{
    /// <summary>
    /// The plural form of a count in a language, numbered as in gettext's plural rules: 0 is the
    /// singular form.
    /// </summary>
    public static class PluralFormUtility
    {
        public static int GetPluralForm(string languageCode, int count)
        {
            // Negative counts take the form of their magnitude, so -1 is singular. Math.Abs throws
            // an OverflowException for int.MinValue.
            var n = System.Math.Abs(count);
            // Only the part before the first '-' or '_' counts, lowercased, so "pt-BR" and "PT_pt"
            // both use the "pt" rule. A null code becomes an empty name and gets the default rule.
            var language = (languageCode ?? string.Empty).Split('-', '_')[0].ToLowerInvariant();
            switch (language)
            {
                case "ja":
                case "ko":
                case "zh":
                case "th":
                case "vi":
                case "id":
                    return 0;
                case "fr":
                case "pt":
                    // 0 and 1 both give form 0 here; 2 gives 1.
                    return n > 1 ? 1 : 0;
                case "ru":
                case "uk":
                    // For example, 1 and 21 give 0, and 2 and 22 give 1. 11 to 14 give 2 because
                    // the teens are excluded.
                    return n % 10 == 1 && n % 100 != 11 ? 0 : n % 10 >= 2 && n % 10 <= 4 && (n % 100 < 10 || n % 100 >= 20) ? 1 : 2;
                case "pl":
                    // Only exactly 1 is singular, so 21 gives 2 here, where the Russian rule gives
                    // 0.
                    return n == 1 ? 0 : n % 10 >= 2 && n % 10 <= 4 && (n % 100 < 10 || n % 100 >= 20) ? 1 : 2;
                case "cs":
                    // 2 to 4 give 1, while 0 and 5 or more give 2.
                    return n == 1 ? 0 : n >= 2 && n <= 4 ? 1 : 2;
                default:
                    // The English-like rule: only 1 is singular, so 0 gives 1.
                    return n == 1 ? 0 : 1;
            }
        }
    }
}
