/*
 * Implements ISpriteLayer over a UI Image. The colour is kept in _spriteColor and pushed to the
 * Image by Update, sorting order is expressed as the local Z position, material changes go through
 * a from-to replacement table, and the Reset methods restore values captured in the constructor.
 */
using SongsOfConquest.Client.View.Animation;
using UnityEngine;
using UnityEngine.UI;

namespace SongsOfConquest.Client.View.Sprites
{
    public class SpriteImageLayer : ISpriteLayer
    {
        public int SortingOrder
        {
            get => _sortingOrder;
            set
            {
                // The stored order includes the offset current at this moment; a later
                // SetSortingOffset only takes effect on the next assignment. Setting 5 with offset
                // 2 stores and returns 7.
                _sortingOrder = value + _sortingOffset;

                // The order is encoded as local Z because an Image has no sortingOrder.
                _image.rectTransform.localPosition = new Vector3(0, 0, _sortingOrder);
            }
        }
        
        private Image _image;
        private readonly UISpriteAnimator.ReplacementMaterial[] _replacementMaterials;
        private Material _originalMaterial;
        private Color _originalColor;
        private int _originalSortingOffset;
        private int _sortingOffset;
        private int _sortingOrder;

        private Color _spriteColor;

        private int _defaultLayer;
            
            
        public SpriteImageLayer(Image image, bool raycastTarget, UISpriteAnimator.ReplacementMaterial[] replacementMaterials)
        {
            _image = image;
            _image.raycastTarget = raycastTarget;
            _replacementMaterials = replacementMaterials;
            _image.useSpriteMesh = true;
            _defaultLayer = _image.gameObject.layer;
            _originalMaterial = _image.material;
            _originalColor = _spriteColor = _image.color;
            // Offsets start at zero and are not read from the Image.
            _originalSortingOffset = _sortingOffset = _sortingOrder = 0;
            Update();
        }
            
        public void SetSprite(Sprite sprite)
        {
            _image.sprite = sprite;
            // SetNativeSize makes the size the sprite's pixel size divided by pixelsPerUnit, so
            // multiplying back gives the size in sprite pixels.
            _image.SetNativeSize();

            //PPU Pivot
            Vector2 spriteSize = _image.rectTransform.sizeDelta;
            spriteSize *= _image.pixelsPerUnit;
            
            Vector2 spritePivot = sprite.pivot;
            // The pixel pivot is normalised by that size; for example, a 64x32 sprite with pivot
            // (32,8) gets pivot (0.5,0.25).
            Vector2 correctPivot = new Vector2(spritePivot.x / spriteSize.x, spritePivot.y / spriteSize.y);

            _image.rectTransform.pivot = correctPivot;
        }

        public bool TrySetMaterial(Material material)
        {
            // Only a material listed in the replacement table is accepted; any other leaves the
            // current material and returns false.
            if (GetMaterial(material, out Material newMaterial))
            {
                _image.material = newMaterial;
                return true;
            }
            return false;
        }

        public void ResetMaterial()
        {
            _image.material = _originalMaterial;
        }

        public void SetSortingLayer(string sortingLayerName)
        {
            // An Image has no sorting layer, so the name is applied as the GameObject layer
            // instead.
            _image.gameObject.layer = LayerMask.NameToLayer(sortingLayerName);
        }

        public void ResetSortingLayer()
        {
            _image.gameObject.layer = _defaultLayer;
        }

        public void SetSortingOffset(int offset)
        {
            _sortingOffset = offset;
        }

        public void ResetSortingOffset()
        {
            _sortingOffset = _originalSortingOffset;
        }

        public void SetColor(Color color)
        {
            _spriteColor = color;
            Update();
        }

        public void ResetColor()
        {
            _spriteColor = _originalColor;
            Update();
        }

        public Color GetColor()
        {
            return _image.color;
        }

        public void SetAlpha(float alpha)
        {
            // Keeps the current red, green and blue values and changes only alpha.
            SetColor(new Color(_image.color.r, _image.color.g, _image.color.b, alpha));
        }

        public void ResetAlpha()
        {
            // Restores only the alpha captured at construction.
            SetColor(new Color(_image.color.r, _image.color.g, _image.color.b, _originalColor.a));
        }

        public float GetAlpha()
        {
            return _image.color.a;
        }

        public bool Visible
        {
            get => _image.enabled;
            set => _image.enabled = value;
        }

        /// <summary>
        /// Pushes the stored colour to the Image; every colour setter and reset goes through here.
        /// </summary>
        public void Update()
        {
            _image.color = _spriteColor;
        }

        public Transform GetTransform()
        {
            return _image.transform;
        }

        public void Destroy()
        {
            Object.Destroy(_image.gameObject);
        }

        public float PixelsPerUnit => _image.sprite.pixelsPerUnit;

        /// <summary>
        /// Linear search; the first entry whose source matches wins. Without a table, or without a
        /// match, the result is false and the out value is the original.
        /// </summary>
        private bool GetMaterial(Material original, out Material replacementMaterial)
        {
            replacementMaterial = original;
            if (_replacementMaterials == null)
            {
                return false;
            }
            for (int i = 0; i < _replacementMaterials.Length; i++)
            {
                var replacement = _replacementMaterials[i];
                if (replacement.from == original)
                {
                    replacementMaterial = replacement.to;
                    return true;
                }
            }
            return false;
        }
    }
}
