/*
 * Formats a signed integer as bold text with an explicit sign, an optional percent sign and
 * positive or negative colouring; e.g. 5 becomes "+5" and -3 becomes "-3".
 */
using UnityEngine;

namespace SongsOfConquest
{
    public static class IntExtensions
    {
        public static string GetFormattedNumber(this int modifierAmountToAdd, bool addPercentSign = false)
        {
            var isNegative = modifierAmountToAdd < 0;
            modifierAmountToAdd = Mathf.Abs(modifierAmountToAdd);
            var returnNumber = (isNegative ? "-" : "+") + modifierAmountToAdd;
            if (addPercentSign)
            {
                returnNumber += "%";
            }
            
            returnNumber = returnNumber.Bold();

            // Zero counts as non-negative, so it shows as "+0" in the positive colour.
            if (!isNegative)
            {
                return returnNumber.ColorPositive();
            }
            return returnNumber.ColorNegative();
        }
    }
}
