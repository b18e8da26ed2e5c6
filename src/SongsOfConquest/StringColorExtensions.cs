/*
 * Wraps strings in rich-text color tags of the form "<color=#RRGGBB>text</color>", using game
 * palette entries, fixed hex literals or arbitrary colors. Every public method funnels into one of
 * two private ColorString overloads, chosen by the color argument's type. The string overload
 * inserts the given text as the tag value unchanged. The Color overload converts through
 * ColorUtility and includes alpha. Color(Color) builds its own six-digit hex and drops alpha.
 */
using static SongsOfConquest.Common.Utilities.ColorUtilities;
using UnityEngine;

namespace SongsOfConquest
{
    public static class StringColorExtensions
    {
        /// <summary>
        /// GameColors entries are passed straight to ColorString, so the overload used depends on
        /// their declared type.
        /// </summary>
        public static string ColorRequirementsMet(this string str)
        {
            return ColorString(str, GameColors.RequirementsMet);
        }

        public static string ColorRequirementsNotMet(this string str)
        {
            return ColorString(str, GameColors.RequirementsNotMet);
        }

        public static string ColorPositive(this string str)
        {
            return ColorString(str, GameColors.Positive);
        }

        public static string ColorNegative(this string str)
        {
            return ColorString(str, GameColors.Negative);
        }

        public static string ColorOrange(this string str)
        {
            return ColorString(str, GameColors.Orange);
        }

        public static string ColorGold(this string str)
        {
            return ColorString(str, GameColors.Gold);
        }

        public static string ColorMovement(this string str)
        {
            return ColorString(str, GameColors.Movement);
        }

        /// <summary>
        /// From here on, colors are fixed literals passed to the string overload as written, with
        /// the '#' included.
        /// </summary>
        public static string Red(this string str)
        {
            return ColorString(str, "#fc0d1b");
        }

        public static string SoftRed(this string str)
        {
            return ColorString(str, "#E03114");
        }

        public static string StatsRed(this string str)
        {
            return ColorString(str, "#922b1d");
        }

        public static string StatsGreen(this string str)
        {
            return ColorString(str, "#507227");
        }

        public static string WarmStone(this string str)
        {
            return ColorString(str, "#787670");
        }

        public static string Sand(this string str)
        {
            return ColorString(str, "#decca8");
        }

        public static string Limestone(this string str)
        {
            return ColorString(str, "#c1ac82");
        }

        public static string White(this string str)
        {
            return ColorString(str, "#FFFFFF");
        }

        public static string Green(this string str)
        {
            return ColorString(str, "#278727");
        }

        public static string Blue(this string str)
        {
            return ColorString(str, "#1680fb");
        }

        public static string Yellow(this string str)
        {
            return ColorString(str, "#d7bf1f");
        }

        public static string Magenta(this string str)
        {
            return ColorString(str, "#d313a4");
        }

        public static string Teal(this string str)
        {
            return ColorString(str, "#00ffff");
        }

        public static string LightGrey(this string str)
        {
            return ColorString(str, "#D3D3D3");
        }

        public static string Grey(this string str)
        {
            return ColorString(str, "#808080");
        }

        public static string DarkGrey(this string str)
        {
            return ColorString(str, "#A9A9A9");
        }

        /// <summary>
        /// The Color is converted to Color32 and written as six uppercase hex digits without alpha;
        /// for example, Color.red gives "&lt;color=#FF0000&gt;text&lt;/color&gt;".
        /// </summary>
        public static string Color(this string str, Color color)
        {
            return ColorString(str, "#" + ColorToHex(color));
        }

        /// <summary>
        /// '#' is prepended, so the caller passes bare hex such as "ff8800"; passing "#ff8800"
        /// would produce "##ff8800".
        /// </summary>
        public static string Color(this string str, string color)
        {
            return ColorString(str, "#" + color);
        }

        /// <summary>
        /// The color text is placed in the tag unchanged, with no validation.
        /// </summary>
        private static string ColorString(string txt, string color)
        {
            return $"<color={color}>{txt}</color>";
        }

        /// <summary>
        /// Each channel is written as two uppercase hex digits, in red, green, blue order.
        /// </summary>
        private static string ColorToHex(Color32 color)
        {
            return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        }

        /// <summary>
        /// ToHtmlStringRGBA gives eight hex digits, so the tag carries alpha as well, for example
        /// "#FF0000FF" for opaque red.
        /// </summary>
        private static string ColorString(string txt, Color color)
        {
            string colorString = "#" + ColorUtility.ToHtmlStringRGBA(color);
            return $"<color={colorString}>{txt}</color>";
        }
    }
}
