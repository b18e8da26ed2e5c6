/*
 * Exposes the sprite and tint of a SpriteRenderer on this same GameObject; children are not
 * searched. The renderer lookup is cached after it first succeeds. Reads fall back to null or
 * white when there is no renderer, and writes are then ignored.
 */
using UnityEngine;

namespace SongsOfConquest.Client.UI
{
    public class UISprite : UnityTransform, IUISprite
    {
        private SpriteRenderer _renderer;

        private SpriteRenderer GetRenderer()
        {
            if (_renderer == null)
            {
                // A missing renderer leaves the cache null, so the lookup is retried on the next
                // access.
                _renderer = GetComponent<SpriteRenderer>();
            }

            return _renderer;
        }

        public Sprite Sprite
        {
            get
            {
                return GetRenderer() != null
                    ? GetRenderer().sprite
                    : null;
            }

            set
            {
                if (GetRenderer() != null)
                {
                    GetRenderer().sprite = value;
                }
            }
        }

        public Color SpriteColor
        {
            get
            {
                // White is returned as the neutral tint when there is no renderer.
                return GetRenderer() != null
                    ? GetRenderer().color
                    : Color.white;
            }

            set
            {
                if (GetRenderer() != null)
                {
                    GetRenderer().color = value;
                }
            }
        }
    }
}
