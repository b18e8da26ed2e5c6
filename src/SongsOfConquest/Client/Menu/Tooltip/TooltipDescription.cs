/*
 * Holds a tooltip's header and body text, either as literal strings or as localization keys, plus
 * an optional faction index, and offers static helpers that build rich-text statistic lines.
 * GetHeader and GetText prefer a non-empty key, resolved through the given localization handler,
 * over the literal text. The compare helpers show a changed value in positive or negative colour
 * followed by the old value in parentheses, and the list helpers mark null entries as "missing".
 */
using System;
using System.Text;
using SongsOfConquest.Common.Localization;
using UnityEngine;

namespace SongsOfConquest.Client.Menu.Tooltip
{
    /// <summary>
    /// A serializable description to be used with TooltipBehaviour
    /// </summary>
    [Serializable]
    public class TooltipDescription
    {
        /// <summary>
        /// Optional localization keys for the header and text fields.
        /// </summary>
        public string HeaderKey;
        public string TextKey;

        [HideInInspector]
        public string Header;
        [HideInInspector, TextArea]
        public string Text;

        [HideInInspector]
        public int FactionIndex = -1;

        /// <summary>
        /// Only indices above zero brand; the default of -1 and index 0 do not.
        /// </summary>
        public bool ShouldBrand => FactionIndex > 0;

        public TooltipDescription(string header = "", string text = "", int factionIndex = -1)
        {
            Header = header;
            Text = text;
            HeaderKey = string.Empty;
            TextKey = string.Empty;

            FactionIndex = factionIndex;
        }

        /// <summary>
        /// Leaves FactionIndex at its initializer value of -1, so such tooltips never brand.
        /// </summary>
        public TooltipDescription(string text)
        {
            Header = "";
            Text = text;
            HeaderKey = string.Empty;
            TextKey = string.Empty;
        }

        public string GetHeader(ILocalizationHandler localizationHandler)
        {
            if (!string.IsNullOrEmpty(HeaderKey))
            {
                return localizationHandler.GetText(HeaderKey);
            }

            return Header;
        }

        public string GetText(ILocalizationHandler localizationHandler)
        {
            if (!string.IsNullOrEmpty(TextKey))
            {
                return localizationHandler.GetText(TextKey);
            }

            return Text;
        }

        #region Helpers
        
        public static string FormatStatistic(string header, object value)
        {
            return (header + ": ").Bold() + value;
        }

        public static string FormatStatisticCompare(string header, object value1, object value2)
        {
            string result;
            // An absent or equal second value prints just value1; otherwise both are unboxed as
            // int to pick the colour, so unequal values must be boxed ints. Example: ("Attack", 5,
            // 7) gives the bold "Attack: " followed by 7 in positive colour and " (5)" in warm
            // stone.
            if (value2 == null || value1.Equals(value2))
            {
                result = value1.ToString();
            }
            else
            {
                if ((int)value2 > (int)value1)
                {
                    result = value2.ToString().ColorPositive() + $" ({value1})".WarmStone();
                }
                else
                {
                    result = value2.ToString().ColorNegative() + $" ({value1})".WarmStone();
                }
            }

            return (header + ": ").Bold() + result;
        }

        public static string FormatStatisticCompareValues(float value1, float value2)
        {
			string result;

			// Approximately absorbs float rounding, so a negligible change prints only value1; (3,
			// 4.5) gives 4.5 in positive colour followed by " (3)".
			if (Mathf.Approximately(value1, value2))
            {
                result = $"{value1}";
            }
            else if (value2 > value1)
            {
                result = $"{value2}".ColorPositive() + $" ({value1})".WarmStone();
            }
            else
            {
                result = $"{value2}".ColorNegative() + $" ({value1})".WarmStone();
            }

            return result;
        }

        public static string FormatStatisticCompareValues(int value1, int value2)
            => FormatStatisticCompareValues((float)value1, value2);
        
        public static string FormatStatisticCompareValues(Fennelia.Utilities.MinMax value1, Fennelia.Utilities.MinMax value2)
        {
            string result;
			int diff;

			// Max decides unless the maxima match, and then min decides; both are cast to int
			// before subtracting. Example: old {2, 5} and new {3, 5} have equal max, so diff = 3 -
			// 2 = 1 and the new value shows in positive colour.
			if (value1.max != value2.max)
				diff = (int)value2.max - (int)value1.max;
			else
				diff = (int)value2.min - (int)value1.min;

			if (diff > 0)
			{
				result = $"{value2}".ColorPositive() + $" ({value1})".WarmStone();
			}
			else if (diff < 0)
			{
				result = $"{value2}".ColorNegative() + $" ({value1})".WarmStone();
			}
			else
			{
				// Equal max and min after the int cast print only value1.
				result = $"{value1}";
			}

			return result;
        }


        public static string FormatStatisticSlash(string header, object value1, object value2)
        {
            return (header + ": ").Bold() + value1 + "/" + value2;
        }
        
        public static string FormatStatisticSlashValues(object value1, object value2)
        {
            return value1 + "/" + value2;
        }

        public static string FormatArray(string header, string[] values)
        {
            var builder = new StringBuilder();
            builder.Append((header + ": ").Bold());

            // A null array yields only the bold header; each entry is followed by ", " except the
            // last, which gets a full stop, so ["a", null] gives "a, missing.".
            if (values != null)
            {
                for (int i = 0; i < values.Length; ++i)
                {
                    if (values[i] != null)
                    {
                        builder.Append($"{values[i]}");
                    }
                    else
                    {
                        builder.Append("missing".Red());
                    }
                    builder.Append(i < values.Length - 1 ? ", " : ".");
                }
            }

            return builder.ToString();
        }

        public static string FormatArrayValues(string[] values)
        {
            var builder = new StringBuilder();

            if (values != null)
            {
                for (int i = 0; i < values.Length; ++i)
                {
                    if (values[i] != null)
                    {
                        builder.Append($"{values[i]}");
                    }
                    else
                    {
                        builder.Append("missing".Red());
                    }
                    // Same as FormatArray without a header, except that the last entry gets a
                    // trailing space instead of a full stop.
                    builder.Append(i < values.Length - 1 ? ", " : " ");
                }
            }

            return builder.ToString();
        }

        public static string FormatBulletPointArray(string header, object[] values)
        {
            var builder = new StringBuilder();
            // The header and each entry go on their own line, and each entry is prefixed with "*
            // ".
            builder.AppendLine((header + ": ").Bold());

            if (values != null)
            {
                for (int i = 0; i < values.Length; ++i)
                {
                    if (values[i] != null)
                    {
                        builder.AppendLine($"* {values[i]}");
                    }
                    else
                    {
                        builder.AppendLine("* missing".Red());
                    }
                }
            }

            return builder.ToString();
        }
        #endregion
    }
}
