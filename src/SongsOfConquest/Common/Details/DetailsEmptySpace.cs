/*
 * Exposes a serialized LayoutElement so callers can size a blank gap in details layouts.
 */
using SongsOfConquest.Client.UI;
using UnityEngine.UI;
using UnityEngine;

namespace SongsOfConquest.Common.Details
{
    public class DetailsEmptySpace : UITransform, IDetailsEmptySpace
    {   
        /// <summary>
        /// Members carry the explicit values 8, 12 and 24.
        /// </summary>
        public enum DetailsSpaceSize
        {
            Small = 8,        
            Medium = 12,  
            Large = 24,   
        }

        [SerializeField] private LayoutElement _layoutElement;
        public LayoutElement LayoutElement => _layoutElement;
    }
}
