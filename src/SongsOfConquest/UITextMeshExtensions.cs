/*
 * Composes rich-text fragments for stat and resource displays and appends them to IUITextMesh
 * instances. Icons come from UIStringCache through GetSprite, and numbers go through FormatNumber.
 * The stat appenders pair the visible text with a TooltipDescription built from two localization
 * keys plus a short lowercase id. The string-returning Append*Sprite methods are the building
 * blocks; the IUITextMesh overloads and the Format methods call them on an empty string to get a
 * bare sprite tag.
 */
using SongsOfConquest.Client;
using SongsOfConquest.Client.Menu.Tooltip;
using SongsOfConquest.Common.Localization;
using Fennelia.Utilities;

namespace SongsOfConquest
{
    public static class UITextMeshExtensions
    {
        public static void AppendGold(this IUITextMesh tm, int amount, ILocalizationHandler localization)
        {
            // The display text uses the grouped, styled number, while the tooltip gets the raw
            // amount with no separators, colored by ColorGold. Under an en-US culture, 12500 shows
            // as the gold sprite, a space and 12,500, with 12500 in the tooltip.
            string text = FormatGold(amount);
            var tooltip = new TooltipDescription(
                localization.GetText("Common/Stats/Gold/Header"),
                localization.GetText("Common/Stats/Gold/Description", amount.ToString().ColorGold())
            );
            // The string gold is the id passed with this tooltip; each stat appender passes its
            // own lowercase id.
            tm.AppendTextWithTooltip(text, "gold", tooltip);
        }

        public static void AppendBeacon(this IUITextMesh tm, int amount, int totalAmount)
        {
            // There is no space after the sprite and no FormatNumber here: amount 3 and total 5
            // give the beacon sprite followed by plain 3/5.
            string text = GetSprite("Icons-Font-Beacon") + amount.ToString() + "/" + totalAmount.ToString();
            tm.AppendText(text);
        }

        public static void AppendBeacon(this IUITextMesh tm, int amount)
        {
            // Same as above without the total, so 1250 shows as plain 1250 with no group
            // separator.
            string text = GetSprite("Icons-Font-Beacon") + amount.ToString();
            tm.AppendText(text);
        }

        public static void AppendLevel(this IUITextMesh tm, int amount, ILocalizationHandler localization)
        {
            // Level gets its icon from the StatsLevel sprite, through AppendExperienceSprite
            // called on an empty string.
            string text = AppendExperienceSprite("") + " " + FormatNumber(amount);
            var tooltip = new TooltipDescription(
                localization.GetText("Common/Stats/Level/Header"),
                localization.GetText("Common/Stats/Level/Description", amount.ToString().ColorPositive())
            );
            tm.AppendTextWithTooltip(text, "level", tooltip);
        }

        public static void AppendOffense(this IUITextMesh tm, int amount, ILocalizationHandler localization)
        {
            // Offense, defense and movement follow the gold pattern but color the tooltip amount
            // with ColorPositive; the sprite name here is spelled StatsOffence.
            string text = GetSprite("Icons-Font-StatsOffence") + " " + FormatNumber(amount);
            var tooltip = new TooltipDescription(
                localization.GetText("Common/Stats/Offense/Header"),
                localization.GetText("Common/Stats/Offense/Description", amount.ToString().ColorPositive())
            );
            tm.AppendTextWithTooltip(text, "offense", tooltip);
        }

        public static void AppendDefense(this IUITextMesh tm, int amount, ILocalizationHandler localization)
        {
            string text = GetSprite("Icons-Font-StatsDefense") + " " + FormatNumber(amount);
            var tooltip = new TooltipDescription(
                localization.GetText("Common/Stats/Defense/Header"),
                localization.GetText("Common/Stats/Defense/Description", amount.ToString().ColorPositive())
            );
            tm.AppendTextWithTooltip(text, "defense", tooltip);
        }

        public static void AppendMovement(this IUITextMesh tm, int amount, ILocalizationHandler localization)
        {
            string text = GetSprite("Icons-Font-StatsMovement") + " " + FormatNumber(amount);
            var tooltip = new TooltipDescription(
                localization.GetText("Common/Stats/Movement/Header"),
                localization.GetText("Common/Stats/Movement/Description", amount.ToString().ColorPositive())
            );
            tm.AppendTextWithTooltip(text, "movement", tooltip);
        }

        public static void AppendLock(this IUITextMesh tm)
        {
            tm.AppendText(GetSprite("Icons-Font-Lock"));
        }

        public static void AppendLostUnits(this IUITextMesh tm, int amount, ILocalizationHandler localization)
        {
            // Lost units leave the tooltip amount uncolored.
            string text = GetSprite("Icons-Font-Skull") + " " + FormatNumber(amount);
            var tooltip = new TooltipDescription(
                localization.GetText("Common/LostUnits/Header"),
                localization.GetText("Common/LostUnits/Description", amount.ToString())
            );
            tm.AppendTextWithTooltip(text, "lostunits", tooltip);
        }

        /// <summary>
        /// The skull, player and computer helpers append a bare sprite with no number or tooltip.
        /// </summary>
        public static void AppendIconSkull(this IUITextMesh tm)
        {
            string text = GetSprite("Icons-Font-Skull");
            tm.AppendText(text);
        }

        public static void AppendIconPlayer(this IUITextMesh tm)
        {
            string text = GetSprite("Icons-Font-Player");
            tm.AppendText(text);
        }

        public static void AppendIconComputer(this IUITextMesh tm)
        {
            string text = GetSprite("Icons-Font-Computer");
            tm.AppendText(text);
        }

        public static void AppendXP(this IUITextMesh tm, int amount, ILocalizationHandler localization)
        {
            // The amount goes into the localized string as an argument, and the whole result is
            // wrapped by Yellow; no sprite or tooltip is added.
            string text = localization.GetText("Common/Stats/xp", amount).Yellow();
            tm.AppendText(text);
        }

        public static string Align(this string str, HorizontalAlignment alignment)
        {
            // Wraps the text in an align tag whose value is the lowercase alignment name.
            switch (alignment)
            {
                case HorizontalAlignment.Left:   return "<align=\"left\">"   + str + "</align>";
                case HorizontalAlignment.Center:  return "<align=\"center\">"  + str + "</align>";
                case HorizontalAlignment.Right:  return "<align=\"right\">"  + str + "</align>";
                case HorizontalAlignment.Justify: return "<align=\"justify\">" + str + "</align>";
                case HorizontalAlignment.Flush: return "<align=\"flush\">" + str + "</align>";
            }

            // Any alignment not listed above returns the text unchanged, with no tag.
            return str;
        }

        public static string FormatGold(int amount)
        {
            // Each Format method yields the sprite, one space, then the formatted number.
            // Glimmerweave and ancient amber use the ResourceIconGlimmer and ResourceIconAmber
            // sprites.
            return AppendGoldSprite("") + " " + FormatNumber(amount);
        }

        public static string FormatGlimmerweave(int amount)
        {
            return AppendGlimmerweaveSprite("") + " " + FormatNumber(amount);
        }

        public static string FormatAncientAmber(int amount)
        {
            return AppendAncientAmberSprite("") + " " + FormatNumber(amount);
        }

        public static string FormatCelestialOre(int amount)
        {
            return AppendCelestialOreSprite("") + " " + FormatNumber(amount);
        }

        public static string FormatWood(int amount)
        {
            return AppendWoodSprite("") + " " + FormatNumber(amount);
        }

        public static string FormatStone(int amount)
        {
            return AppendStoneSprite("") + " " + FormatNumber(amount);
        }

        /// <summary>
        /// Passing an empty string selects the string overload, which returns just the sprite tag
        /// to append.
        /// </summary>
        public static void AppendGoldSprite(this IUITextMesh tm)
        {
            tm.AppendText(AppendGoldSprite(""));
        }

        public static void AppendGlimmerweaveSprite(this IUITextMesh tm)
        {
            tm.AppendText(AppendGlimmerweaveSprite(""));
        }

        public static void AppendAncientAmberSprite(this IUITextMesh tm)
        {
            tm.AppendText(AppendAncientAmberSprite(""));
        }

        public static void AppendCelestialOreSprite(this IUITextMesh tm)
        {
            tm.AppendText(AppendCelestialOreSprite(""));
        }

        public static void AppendWoodSprite(this IUITextMesh tm)
        {
            tm.AppendText(AppendWoodSprite(""));
        }

        public static void AppendStoneSprite(this IUITextMesh tm)
        {
            tm.AppendText(AppendStoneSprite(""));
        }

        public static void AppendExperienceSprite(this IUITextMesh tm)
        {
            tm.AppendText(AppendExperienceSprite(""));
        }

        public static string AppendGoldSprite(this string text)
        {
            // Concatenation treats a null text as empty, so calling this on null returns only the
            // sprite tag.
            text += GetSprite("Icons-Font-ResourceIconGold");
            return text;
        }
        
        public static string AppendGlimmerweaveSprite(this string text)
        {
            text += GetSprite("Icons-Font-ResourceIconGlimmer");
            return text;
        }

        public static string AppendAncientAmberSprite(this string text)
        {
            text += GetSprite("Icons-Font-ResourceIconAmber"); 
            return text;
        }

        public static string AppendCelestialOreSprite(this string text)
        {
            text += GetSprite("Icons-Font-ResourceIconCelestialOre");
            return text;
        }

        public static string AppendWoodSprite(this string text)
        {
            text += GetSprite("Icons-Font-ResourceIconWood");
            return text;
        }

        public static string AppendStoneSprite(this string text)
        {
            text += GetSprite("Icons-Font-ResourceIconStone");
            return text;
        }

        public static string AppendExperienceSprite(this string text)
        {
            text += GetSprite("Icons-Font-StatsLevel");
            return text;
        }

        public static string AppendOffenseSprite(this string text)
        {
            text += GetSprite("Icons-Font-StatsOffence");
            return text;
        }

        public static string AppendDefenseSprite(this string text)
        {
            text += GetSprite("Icons-Font-StatsDefense");
            return text;
        }
        
        public static string AppendMovementSprite(this string text)
        {
            text += GetSprite("Icons-Font-StatsMovement");
            return text;
        }

        /// <summary>
        /// The troop, offense, defense and movement sprites have string forms only, with no
        /// IUITextMesh overload.
        /// </summary>
        public static string AppendTroopIcon(this string text)
        {
            text += GetSprite("Icons-Font-TroopIcon");
            return text;
        }

        // A method to always get the proper format for displaying icons, since the individual icons don't have any extra data that can do so. :(
        public static string GetSprite(string name)
        {
            // Goes through UIStringCache, so the tag string for each name is built once and then
            // reused.
            return UIStringCache.GetSpriteTag(name);
        }

        public static string FormatNumber(int number)
        {
            // The n0 format uses the current culture's group separator and no decimals, so -1234
            // becomes -1,234 under en-US. Bold and then Monospace are applied to that result.
            return string.Format("{0:n0}", number).Bold().Monospace();
        }
    }
}
