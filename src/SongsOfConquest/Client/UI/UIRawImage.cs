/*
 * Exposes the texture of a RawImage found on this object or among its children through the
 * IUIRawImage interface. The lookup is cached after its first success. Reads return null and
 * writes are ignored while no RawImage exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SongsOfConquest.Client.UI
{
    public class UIRawImage : UITransform, IUIRawImage
    {
        private RawImage _rawImage;

        public RawImage GetRawImage()
        {
            // The GameObject's own RawImage wins over a child's. A failed lookup is retried on the
            // next call because the cache stays null.
            if (_rawImage == null)
            {
                _rawImage = GetComponent<RawImage>();
                
                if (_rawImage == null)
                {
                    _rawImage = GetComponentInChildren<RawImage>();
                }
            }
       
            return _rawImage;
        }

        public Texture Texture
        {
            get
            {
                return GetRawImage() != null
                    ? GetRawImage().texture
                    : null;
            }
            set
            {
                if (GetRawImage() != null)
                {
                    GetRawImage().texture = value;
                }
            }
        }

        /// <summary>
        /// These explicit ITransform members forward to Unity's component lookup on this
        /// GameObject.
        /// </summary>
        T ITransform.GetComponent<T>() => GetComponent<T>();
        T ITransform.GetComponentInChildren<T>() => GetComponentInChildren<T>();
    }
}
