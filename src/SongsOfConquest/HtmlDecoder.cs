using System.Collections.Generic;

namespace SongsOfConquest
{
    /// <summary>
    /// This is a non-complete utility class for decoding HTML-style strings which is required as we have to use that 
    /// to enter special characters in localisation as <see cref="Encoding.Unicode"/> is unsupported 
    /// </summary>
    public static class HtmlDecoder
    {
        /// <summary>
        /// Entities are the named forms only; numeric forms such as "&amp;#169;" are not in the
        /// table and pass through unchanged.
        /// </summary>
        private static readonly Dictionary<string, string> Entities = new Dictionary<string, string>
        {
            { "&lt;", "<" },
            { "&gt;", ">" },
            { "&quot;", "\"" },
            { "&apos;", "'" },
            { "&nbsp;", " " },
            // There's probably loads more of these :( :
            { "&cent;", "¢" },
            { "&pound;", "£" },
            { "&yen;", "¥" },
            { "&euro;", "€" },
            { "&copy;", "©" },
            { "&reg;", "®" },
            { "&sect;", "§" },
            { "&para;", "¶" },
            { "&bull;", "•" },
            { "&asymp;", "≈" },
            { "&ne;", "≠" },
            { "&le;", "≤" },
            { "&ge;", "≥" },
            { "&sum;", "∑" },
            { "&prod;", "∏" },
            { "&radic;", "√" },
            { "&infin;", "∞" },
            { "&int;", "∫" },
            { "&micro;", "µ" },
            { "&deg;", "°" },
            { "&permil;", "‰" },
            { "&mdash;", "—" },
            { "&ndash;", "–" },
            { "&lsquo;", "‘" },
            { "&rsquo;", "’" },
            { "&ldquo;", "“" },
            { "&rdquo;", "”" },
            { "&hellip;", "…" },
            { "&trade;", "™" },
            { "&iexcl;", "¡" },
            { "&iquest;", "¿" },
            { "&aring;", "å" },
            { "&auml;", "ä" },
            { "&ouml;", "ö" },
            { "&uuml;", "ü" },
            { "&aelig;", "æ" },
            { "&ccedil;", "ç" },
            { "&oslash;", "ø" },
            { "&szlig;", "ß" },
            // Last, so that an entity it yields (as in "&amp;lt;") is not decoded again.
            { "&amp;", "&" },
        };

        /// <summary>
        /// Each entry replaces across the whole string in dictionary order.
        /// </summary>
        public static string Decode(string text)
        {
            // Essentially just a massive string replace
            foreach (var characterSet in Entities)
            {
                // A null text throws here.
                text = text.Replace(characterSet.Key, characterSet.Value);
            }

            return text;
        }
    }
}
