/*
 * Exposes the serialized divider Image so details layouts can place and style a separator.
 */
using SongsOfConquest.Client.UI;
using UnityEngine.UI;
using UnityEngine;

namespace SongsOfConquest.Common.Details
{
    public class DetailsImageDivider : UITransform, IDetailsImageDivider
    {
        [SerializeField] private Image _dividerImage;
        public Image DividerImage => _dividerImage;
    }
}
