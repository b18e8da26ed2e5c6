/*
 * Builds rich-text tag strings for colors, font colors, sprites, input actions and gamepad
 * controls. Each one is kept in a static dictionary keyed by its input, so repeat requests return
 * the stored string instead of concatenating a new one. Every named icon helper goes through
 * GetSpriteTag, so they all share the sprite cache. Entries are never removed, so each cache holds
 * one string per distinct key seen.
 */
using System;
using System.Collections.Generic;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.UI;
using SongsOfConquest.SocialPlatforms;
using Fennelia.Utilities;
using UnityEngine;

namespace SongsOfConquest
{
    /// <summary>
    /// A set of commonly used UI string functions with dictionaries cached to reduce garbage
    /// </summary>
    public static class UIStringCache
    {
        /// <summary>
        /// Initial capacity only; the dictionary grows past 16 distinct colors.
        /// </summary>
        private static readonly Dictionary<Color, string> colorToTag =
            new Dictionary<Color, string>(16);

        /// <summary>
        /// Sized to the enum's member count, and uses FontColorComparer, which hashes by the
        /// underlying integer value.
        /// </summary>
        private static readonly Dictionary<FontColor, string> fontColorToTag =
            new Dictionary<FontColor, string>(EnumUtility<FontColor>.Count, new FontColorComparer());

        private static readonly Dictionary<string, string> nameToSprite =
            new Dictionary<string, string>(32);
        
        /// <summary>
        /// Keyed by the action's Identifier string rather than the ActionReference itself, so
        /// references with the same identifier share one tag.
        /// </summary>
        private static readonly Dictionary<string, string> actionToTag =
            new Dictionary<string, string>(InputActions.Utils.AllInputActions.Length);

        private static readonly Dictionary<GamepadControl, string> gamepadControlToTag =
            new Dictionary<GamepadControl, string>(EnumUtility<GamepadControl>.Count,
                GamepadControlComparer.Instance);

        private static string tutorialOpeningTag;

        /// <summary>
        /// Retrieves a color tag for the passed color, if one does not exist, it generates and saves it to speed up future calls
        /// </summary>
        public static string GetColorTag(Color color)
        {
            if (colorToTag.TryGetValue(color, out var result))
            {
                return result;
            }

            // Colors are compared exactly, component by component. Two colors that differ only in
            // alpha therefore get separate entries with identical tags, since the tag carries RGB
            // only.
            result = GetFormattedColorTag(color);
            colorToTag[color] = result;

            return result;
        }

        /// <summary>
        /// Retrieves a color tag for the passed FontColor, if one does not exist, it generates and saves it to speed up future calls
        /// </summary>
        public static string GetColorTag(FontColor fontColor)
        {
            if (fontColorToTag.TryGetValue(fontColor, out var result))
            {
                return result;
            }

            // The color is read from the font manifest on the first request only; later manifest
            // changes are not seen for a FontColor that is already cached.
            result = GetFormattedColorTag(FontManifest.Load().GetColor(fontColor));
            // The Tutorial tag gets an opening parenthesis appended, and that suffix is stored
            // with it, so every later call also returns it.
            if (fontColor == FontColor.Tutorial)
            {
                result += "(";
            }
            fontColorToTag[fontColor] = result;

            return result;
        }

        /// <summary>
        /// Retrieves a sprite tag with the associated name, if one does not exist, it generates and saves it to speed up future calls
        /// </summary>
        public static string GetSpriteTag(string name)
        {
            //note: no null or empty checks because they may be intentional 
            if (nameToSprite.TryGetValue(name, out var result))
            {
                return result;
            }

            // The name is inserted unquoted, so Icons-Font-Coop yields <sprite
            // name=Icons-Font-Coop>. A null name never gets here because the dictionary lookup
            // above throws ArgumentNullException.
            result = "<sprite name=" + name + ">";
            nameToSprite[name] = result;

            return result;
        }
        
        /// <summary>
        /// Retrieves an action tag with the associated name, if one does not exist, it generates and saves it to speed up future calls
        /// </summary>
        public static string GetInputActionTag(ActionReference action)
        {
            if (actionToTag.TryGetValue(action.Identifier, out var result))
            {
                return result;
            }

            // As with the sprite tag, the identifier goes inside the action tag unquoted.
            result = "<action name=" + action.Identifier + ">";
            actionToTag[action.Identifier] = result;

            return result;
        }

        public static string GetGamepadControlTag(GamepadControl control)
        {
            if (gamepadControlToTag.TryGetValue(control, out var result))
            {
                return result;
            }

            // The tag is just the control's enum name in angle brackets; a member named Start
            // would give <Start>.
            result = "<" + EnumUtility<GamepadControl>.GetName(control, GamepadControlComparer.Instance) + ">";
            gamepadControlToTag[control] = result;

            return result;
        }
        /// <summary>
        /// Used when formatting text colors so that its efficient and saves garbage
        /// </summary>
        private class FontColorComparer : IEqualityComparer<FontColor>
        {
            public bool Equals(FontColor x, FontColor y)
            {
                return x == y;
            }

            /// <summary>
            /// Hashes by the enum's underlying integer, which is consistent with the == used in
            /// Equals.
            /// </summary>
            public int GetHashCode(FontColor color)
            {
                return (int) color;
            }
        }

        public static string GetPlatformIconSpriteTag(PlatformIcon icon)
        {
            switch (icon)
            {
                // None returns an empty string without touching the sprite cache.
                case PlatformIcon.None:
                    return "";
                
                case PlatformIcon.Agnostic:
                    return GetSpriteTag("Icons-Font-PlatformIconAgnostic");

                case PlatformIcon.Epic:
                    return GetSpriteTag("Icons-Font-PlatformIconEpic");

                case PlatformIcon.GOG:
                    return GetSpriteTag("Icons-Font-PlatformIconGOG");

                // Sprite names do not always repeat the enum name: PSN maps to PlatformIconPS and
                // XBL to PlatformIconXbox.
                case PlatformIcon.PSN:
                    return GetSpriteTag("Icons-Font-PlatformIconPS");

                case PlatformIcon.Steam:
                    return GetSpriteTag("Icons-Font-PlatformIconSteam");

                case PlatformIcon.XBL:
                    return GetSpriteTag("Icons-Font-PlatformIconXbox");

                // Any value outside the listed members throws instead of returning an empty tag.
                default:
                    throw new ArgumentOutOfRangeException(nameof(icon), icon, null);
            }
        }
        
        /// <summary>
        /// Each fixed-name helper below returns the cached sprite tag for its icon and builds it on
        /// the first call. UITextMeshExtensions asks for the same resource icon names, so both
        /// share these entries.
        /// </summary>
        public static string GetResourceIconAmber()
        {
            return GetSpriteTag("Icons-Font-ResourceIconAmber");
        }

        public static string GetResourceIconCelestialOre()
        {
            return GetSpriteTag("Icons-Font-ResourceIconCelestialOre");
        }

        public static string GetResourceIconGlimmer()
        {
            return GetSpriteTag("Icons-Font-ResourceIconGlimmer");
        }

        public static string GetResourceIconGold()
        {
            return GetSpriteTag("Icons-Font-ResourceIconGold");
        }

        public static string GetResourceIconStone()
        {
            return GetSpriteTag("Icons-Font-ResourceIconStone");
        }

        public static string GetResourceIconWood()
        {
            return GetSpriteTag("Icons-Font-ResourceIconWood");
        }
        
        public static string GetEssenceArcana()
        {
            return GetSpriteTag("Icons-Font-EssenceArcana");
        }

        public static string GetEssenceChaos()
        {
            return GetSpriteTag("Icons-Font-EssenceChaos");
        }

        public static string GetEssenceCreation()
        {
            return GetSpriteTag("Icons-Font-EssenceCreation");
        }

        public static string GetEssenceDestruction()
        {
            return GetSpriteTag("Icons-Font-EssenceDestruction");
        }

        public static string GetEssenceOrder()
        {
            return GetSpriteTag("Icons-Font-EssenceOrder");
        }

        public static string GetUpgradeBuildingIcon()
        {
            return GetSpriteTag("Icons-Font-BuildingUpgradeArrow");
        }

        public static string GetCheckboxEmptyIcon()
        {
            return GetSpriteTag("Icons-Font-CheckBox");
        }

        public static string GetCheckboxCompleteIcon()
        {
            return GetSpriteTag("Icons-Font-CheckboxChecked");
        }

        public static string GetCompletedTickIcon()
        {
            return GetSpriteTag("Icons-Font-CompletedTick");
        }

        public static string GetObjectiveIncompleteIcon()
        {
            return GetSpriteTag("Icons-Font-ObjectiveIncomplete");
        }

        public static string GetObjectiveCompleteIcon()
        {
            return GetSpriteTag("Icons-Font-ObjectiveComplete");
        }

        public static string GetCoopIcon()
        {
            return GetSpriteTag("Icons-Font-Coop");
        }
        
        public static string GetMouseButtonLeft()
        {
            return GetSpriteTag("Icons-Font-PressLeftMouseBtn");
        }
        
        public static string GetMouseButtonRight() 
        { 
            return GetSpriteTag("Icons-Font-PressRightMouseBtn"); 
        }
        
        public static string GetMusicalNote()
        {
            return GetSpriteTag("Icons-Font-MusicIcon");
        }

        #region Helpers

        private static string GetFormattedColorTag(Color color)
        {
            // ToHtmlStringRGB gives six hex digits with no alpha, so Color.red becomes
            // <color=#FF0000>. Only the opening tag is produced; no closing tag is added.
            return "<color=#" + ColorUtility.ToHtmlStringRGB(color) + ">";
        }

        #endregion
    }
}
