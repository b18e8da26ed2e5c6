/*
 * Tints a UI Image grey from an integer team value by linear scaling rather than a lookup, keeping
 * the image's alpha and disabling it for negative values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SongsOfConquest.Client.MapEntities
{
    [RequireComponent(typeof(Image))]
    public class TeamColorUINode : MonoBehaviour, ITeamColorNode
    {
        private bool isSetup = false;
        private Image _image;
        private const float step = 1f / 15f;

        private Image GetImage()
        {
            if (isSetup) return _image;
            
            _image = GetComponent<Image>();
            isSetup = true;
            
            return _image;
        }

        public int Color
        {
            set { SetColor(value); }
        }

        private void SetColor(int color)
        {
            // Each step is 1/15, so 3 gives 0.2 and, after the offset below, 0.2022, while 15
            // gives just over 1.
            float value = step * color;
            
            // Better handling of precision errors.
            value += 0.0022f;
            
            GetImage().color = new Color(value, value, value, GetImage().color.a);
            
            // The color is still written for a negative value before the image is disabled.
            GetImage().enabled = color >= 0;
        }
    }
}
