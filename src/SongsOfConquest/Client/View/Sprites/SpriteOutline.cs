using UnityEngine;

namespace SongsOfConquest.Client.View.Sprites
{
    public class SpriteOutline : MonoBehaviour
    {
        private SpriteRenderer _spriteRenderer;

        private SpriteRenderer GetSpriteRenderer()
        {
            if (gameObject == null)
            {
                return null;
            }

            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }

            return _spriteRenderer;
        }

        public void Set(int size, Color spriteColor, Color outlineColor)
        {
            SpriteHighlight.SetHighlightMaterial(GetSpriteRenderer(), size, spriteColor, outlineColor);
        }
    }
}
