/*
 * Implements ISpriteLayer over a SpriteRenderer. The constructor captures the material, colour,
 * sorting layer, sorting order and GameObject layer so the Reset methods can restore them, and it
 * makes sure the renderer's object has an OutlineColorHelper. Colour is stored in _spriteColor and
 * pushed to the renderer by Update.
 */
using SongsOfConquest.Client.View.Animation;
using SongsOfConquest.Client.View.Misc;
using UnityEngine;

namespace SongsOfConquest.Client.View.Sprites
{
    public class SpriteRendererLayer : ISpriteLayer
    {
        private SpriteRenderer _renderer;
        
        private Material _originalMaterial;
        private Color _originalColor;
        private string _originalSortingLayer;
        private int _originalSortingOffset;
        private int _sortingOffset;
        private int _sortingOrder;

        public int SortingOrder
        {
            get => _sortingOrder;
            set
            {
                // The offset starts at the renderer's original order, so for a renderer built with
                // order 10, setting SortingOrder to 3 gives 13.
                _sortingOrder = value + _sortingOffset;
                _renderer.sortingOrder = _sortingOrder;
            }
        }

        private Color _spriteColor;

        private int _defaultLayer;

        private OutlineColorHelper _outlineColorHelper;
        
        public SpriteRendererLayer(SpriteRenderer renderer)
        {
            _renderer = renderer;
            _defaultLayer = _renderer.gameObject.layer;
            _originalMaterial = _renderer.sharedMaterial;
            _originalColor = _spriteColor = _renderer.color;
            _originalSortingLayer = _renderer.sortingLayerName;
            // The original sorting order doubles as the starting and reset offset.
            _originalSortingOffset = _sortingOffset = _sortingOrder = _renderer.sortingOrder;

            _outlineColorHelper = _renderer.GetComponent<OutlineColorHelper>();
            if (_outlineColorHelper == null)
            {
                // Adds the helper when the object lacks one.
                _outlineColorHelper = _renderer.gameObject.AddComponent<OutlineColorHelper>();
            }
            
            Update();
        }

        public void SetSprite(Sprite sprite)
        {
            _renderer.sprite = sprite;
        }

        public bool TrySetMaterial(Material material)
        {
            // Any material is accepted and assigned as shared, so the call always returns true.
            _renderer.sharedMaterial = material;
            return true;
        }

        public void ResetMaterial()
        {
            _renderer.sharedMaterial = _originalMaterial;
        }

        public void SetSortingLayer(string sortingLayerName)
        {
            _renderer.sortingLayerName = sortingLayerName;
            // The sorting layer name is applied unconditionally, but the GameObject layer changes
            // only when the name resolves to a layer from 0 to 31; NameToLayer gives -1 for
            // unknown names.
            int layer = LayerMask.NameToLayer(sortingLayerName);
            if (layer < 0 || layer > 31)
            {
                var animator = _renderer.gameObject.GetComponentInParent<ISpriteAnimator>();
                Debug.LogWarning($"{animator.Name}:{_renderer.name} is trying to set an invalid layer: {sortingLayerName} ({layer})");
                return; // We don't want to set an invalid layer
            }
            _renderer.gameObject.layer = LayerMask.NameToLayer(sortingLayerName);
        }

        public void ResetSortingLayer()
        {
            _renderer.sortingLayerName = _originalSortingLayer;
            _renderer.gameObject.layer = _defaultLayer;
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
            return _renderer.color;
        }

        public void SetAlpha(float alpha)
        {
            SetColor(new Color(_renderer.color.r, _renderer.color.g, _renderer.color.b, alpha));
        }

        public void ResetAlpha()
        {
            // Restores only the alpha captured at construction, keeping the current red, green and
            // blue values.
            SetColor(new Color(_renderer.color.r, _renderer.color.g, _renderer.color.b, _originalColor.a));
        }

        public float GetAlpha()
        {
            return _renderer.color.a;
        }

        public bool Visible
        {
            // Reports false instead of reading enabled when the renderer is null or destroyed.
            get => _renderer != null && _renderer.enabled;
            set => _renderer.enabled = value;
        }
        public void Update()
        {
            _renderer.color = _spriteColor;
        }

        public Transform GetTransform()
        {
            return _renderer.transform;
        }

        public void Destroy()
        {
            Object.Destroy(_renderer.gameObject);
        }

        public float PixelsPerUnit => _renderer.sprite.pixelsPerUnit;
    }
}
