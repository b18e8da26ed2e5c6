/*
 * Exposes the Image component required on this object through IUIImage and caches it on first
 * access. Each property reads and writes the Image directly. When no Image is found, getters
 * return defaults (null sprite and material, white color, fill 1, no aspect preservation) and
 * setters do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using IPoolable = Zenject.IPoolable;

namespace SongsOfConquest.Client.UI
{
    [RequireComponent(typeof(Image))]
    public class UIImage : UITransform, IUIImage
    {
        private Image _image;

        /// <summary>
        /// Lazily caches GetComponent&lt;Image&gt;. A destroyed cached Image compares equal to null
        /// under Unity's equality, so the next call looks it up again.
        /// </summary>
        public Image GetImage()
        {
            if (_image == null)
            {
                _image = GetComponent<Image>();
            }

            return _image;
        }
        
        public Sprite Sprite
        {
            get => GetImage() != null ? GetImage().sprite : null;
            set
            {
                if (GetImage() != null)
                {
                    GetImage().sprite = value;
                }
            }
        }
        
        public Material Material
        {
            get => GetImage() != null ? GetImage().material : null;
            set
            {
                if (GetImage() != null)
                {
                    GetImage().material = value;
                }
            }
        }

        public Color SpriteColor
        {
            get => GetImage() != null ? GetImage().color : Color.white;
            set
            {
                if (GetImage() != null)
                {
                    GetImage().color = value;
                }
            }
        }

        public float FillAmount
        {
            get => GetImage() != null ? GetImage().fillAmount : 1;
            set
            {
                if (GetImage() != null)
                {
                    GetImage().fillAmount = value;
                }
            }
        }

        public void SetNativeSize()
        {
            GetImage().SetNativeSize();
        }

        public bool PreserveAspect
        {
            get
            {
                var image = GetImage();
                return image != null && image.preserveAspect;
            }
            set
            {
                var image = GetImage();
                if (image != null) image.preserveAspect = value;
            }
        }
    }

    /// <summary>
    /// Zenject placeholder factory for IUIImage; the instances it creates depend on the container
    /// binding.
    /// </summary>
    public class UIImageFactory : PlaceholderFactory<IUIImage>
    {
        
    }
}
