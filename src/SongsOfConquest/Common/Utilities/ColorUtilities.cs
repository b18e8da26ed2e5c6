/*
 * Shared palette of UnityEngine colours grouped by purpose: general feedback colours, threat
 * levels with lit variants, and three essence tiers (base, highlight and dark). Each is a public
 * static field made with the three-argument Color constructor, so alpha is 1. None is readonly, so
 * assigning one changes it for every reader.
 */
using UnityEngine;

namespace SongsOfConquest.Common.Utilities
{
    public static class ColorUtilities
    {
        public static class GameColors
        {
            /// <summary>
            /// Color.red and Color.green are the built-in (1,0,0) and (0,1,0) with alpha 1.
            /// </summary>
            public static Color RequirementsNotMet = Color.red;

            public static Color RequirementsMet = Color.green;

            /// <summary>
            /// Negative has the same RGB, (0.9, 0.18, 0.05), as ThreatLevelColors.Red, but the two
            /// are separate fields.
            /// </summary>
            public static Color Negative = new Color(0.9f, 0.18f, 0.05f);

            public static Color Positive = new Color(0.01f, 0.57f, 0.02f);

            public static Color Orange = new Color(0.9f, 0.7f, 0.06f);

            public static Color Gold = new Color(0.85f, 0.74f, 0.44f);

            public static Color Movement = new Color(0.85f, 0.77f, 0.12f);

            /// <summary>
            /// Highlight differs from Orange only in red: 0.85 against 0.9.
            /// </summary>
            public static Color Highlight = new Color(0.85f, 0.7f, 0.06f);
        }

        public static class ThreatLevelColors
        {
            public static Color Red = new Color(0.9f, 0.18f, 0.05f);

            public static Color Orange = new Color(1f, 0.52f, 0.04f);

            public static Color Yellow = new Color(0.81f, 0.85f, 0f);

            public static Color Green = new Color(0f, 0.8f, 0f);

            /// <summary>
            /// Lit colours are fixed values, not computed from the unlit ones, so changing Red
            /// leaves RedLit unchanged.
            /// </summary>
            public static Color RedLit = new Color(0.8f, 0.01f, 0f);

            public static Color OrangeLit = new Color(1f, 0.12f, 0f);

            public static Color YellowLit = new Color(0.61f, 0.7f, 0f);

            public static Color GreenLit = new Color(0f, 0.6f, 0f);

            public static Color Unknown = new Color(0.63f, 0.62f, 0.6f);
        }

        public static class EssenceColors
        {
            public static Color Order = new Color(0f, 0f, 0.8f);

            public static Color Destruction = new Color(0.75f, 0f, 0f);

            public static Color Creation = new Color(0.73f, 0.53f, 0f);

            public static Color Chaos = new Color(0.65f, 0f, 0.75f);

            public static Color Arcana = new Color(0f, 0.75f, 0.7f);

            public static Color Double = new Color(0.3f, 0.16f, 0.31f);
        }

        public static class EssenceColorsHighlight
        {
            public static Color Order = new Color(0.4f, 0.6f, 1f);

            public static Color Destruction = new Color(1f, 0.5f, 0.3f);

            public static Color Creation = new Color(1f, 1f, 0.3f);

            public static Color Chaos = new Color(1f, 0.6f, 1f);

            public static Color Arcana = new Color(0.5f, 1f, 1f);

            /// <summary>
            /// Equals EssenceColors.Double, (0.3, 0.16, 0.31), so both tiers render Double alike
            /// unless one is reassigned.
            /// </summary>
            public static Color Double = new Color(0.3f, 0.16f, 0.31f);
        }

        public static class EssenceColorsDark
        {
            public static Color Order = new Color(0.08f, 0.05f, 0.32f);

            public static Color Destruction = new Color(0.3f, 0.05f, 0.03f);

            public static Color Creation = new Color(0.45f, 0.34f, 0.03f);

            public static Color Chaos = new Color(0.18f, 0.03f, 0.22f);

            public static Color Arcana = new Color(0.05f, 0.28f, 0.18f);

            public static Color Double = new Color(0.1f, 0.04f, 0.18f);
        }
    }
}
