/*
 * Turns an integer team value into visibility and a grey tint on the required SpriteRenderer. A
 * negative value hides the sprite, unless the node keeps neutral, in which case the neutral
 * constant replaces it first. Other values go through ConvertColor's fixed grey lookup. All access
 * goes through GetSpriteRenderer, which fetches the component once and caches it.
 */
namespace SongsOfConquest.Client.MapEntities
{
    using System;
    using SongsOfConquest.Common;
    using UnityEngine;

    [RequireComponent(typeof(SpriteRenderer))]
    public class TeamColorNode : MonoBehaviour, ITeamColorNode
    {
        /// <summary>
        /// When true, a negative value takes the neutral team constant instead of hiding the
        /// sprite.
        /// </summary>
        [SerializeField]
        private bool _retainNeutralColor = false;
        
        //cache flag to prevent this from running getcomponent more than once
        private bool isSetup = false;
        private SpriteRenderer _spriteRenderer;

        private SpriteRenderer GetSpriteRenderer()
        {
            if (!isSetup)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
                isSetup = true;
            }

            return _spriteRenderer;
        }

        public int Color
        {
            set { SetColor(value); }
        }

        private void SetColor(int color)
        {
            // use the full value for neutral
            if (color < 0 && _retainNeutralColor)
            {
                color = Constants.Teams.NeutralTeamColor;
            }
            
            // negative = render nothing
            if (color >= 0)
            {
                GetSpriteRenderer().enabled = true;
                // The grey level goes on R, G and B with alpha 1; for example, 4 gives (0.3, 0.3,
                // 0.3, 1).
                GetSpriteRenderer().color = ConvertColor(color);
            }
            else
            {
                GetSpriteRenderer().enabled = false;
            }
        }

        public static Color ConvertColor(int color)
        {
            var colorValue = GetColorValue(color);
            return new Color(colorValue, colorValue, colorValue);
        }

        /// <summary>
        /// Index 0 is black and 15 is white, with levels rising unevenly in between.
        /// </summary>
        private static float GetColorValue(int color)
        {
            switch (color)
            {
                case 0: return 0;
                case 1: return 0.1f;
                case 2: return 0.17f;
                case 3: return 0.22f;
                case 4: return 0.3f;
                case 5: return 0.35f;
                case 6: return 0.4f;
                case 7: return 0.45f;
                case 8: return 0.55f;
                case 9: return 0.6f;
                case 10: return 0.65f;
                case 11: return 0.7f;
                case 12: return 0.78f;
                case 13: return 0.85f;
                case 14: return 0.9f;
                case 15: return 1;
                default:
                    // Values above 15 end up here. Negatives never arrive from SetColor, but they
                    // do if ConvertColor is called directly.
                    throw new NotImplementedException($"Missing implementation for {color}");
            }
        }

        /// <summary>
        /// Leaves the tint as it is, so Show brings back the last color set.
        /// </summary>
        public void Hide()
        {
            GetSpriteRenderer().enabled = false;
        }

        public void Show()
        {
            GetSpriteRenderer().enabled = true;
        }
    }
}
