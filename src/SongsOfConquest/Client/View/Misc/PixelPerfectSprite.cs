using UnityEngine;

namespace SongsOfConquest.Client.View.Misc
{
    /// <summary>
    /// Makes sure that the sprite is rendered pixel perfect, this depends on the sprite's pivot, so if this isn't perfect it will still look bad depending on its position on the screen
    /// <para>
    /// More info:
    /// https://forum.unity.com/threads/how-to-make-individual-sprites-pixel-perfect.495617/#post-3696028
    /// https://forum.unity.com/threads/pixel-perfect-sprites-not-so-pixel-perfect.1015382/#post-6570688
    /// </para>
    /// </summary>
    public class PixelPerfectSprite : MonoBehaviour
    {
        // ==================== MonoBehaviours ====================

        private Sprite _sprite;
        private Vector3 _actualPosition;
        private bool _shouldRestorePosition;

        private void Awake()
        {
            var spriteRenderer = GetComponent<SpriteRenderer>();

            if (spriteRenderer != null)
            {
                _sprite = spriteRenderer.sprite;
            }
        }

        /// <summary>
        /// The position is snapped just before each camera renders and is put back in
        /// OnRenderObject, so game logic always sees the unsnapped position.
        /// </summary>
        private void OnWillRenderObject()
        {
            var cam = Camera.current;

            if (!cam)
            {
                return;
            }

            _shouldRestorePosition = true;

            _actualPosition = transform.position;

            // Pixels per world unit. For example, 1080 pixels high with
            // orthographic size 5 gives 108.
            var pixelsPerUnit = cam.pixelHeight / (2f * cam.orthographicSize);

            var unitsPerPixel = 1 / pixelsPerUnit;

            var cameraPosition = new Vector2(cam.transform.position.x, cam.transform.position.y);

            var transformPosition = new Vector2(_actualPosition.x, _actualPosition.y);

            // Snapping is done relative to the camera, so the result stays stable while the camera
            // moves.
            var delta = transformPosition - cameraPosition;

            var mod = new Vector2(0, 0);

            // Odd camera widths snap to half pixels, even camera widths snap to whole pixels.
            mod.x = (cam.pixelWidth % 2 == 0) ? 0 : 0.5f;

            // Odd camera heights snap to whole pixels, even camera heights snap to half pixels.
            mod.y = (cam.pixelHeight % 2 == 0) ? 0 : 0.5f;


            // Sprites snap to half pixel grid if their pivot falls on whole pixels or whole pixels if their pivot falls on half pixels.
            // It's not 100% clear why we need this correction, but without it sprites don't snap correctly
            var spriteModX = 0f;
            var spriteModY = 0f;

            var spriteCorrection = new Vector2(0, 0);
            var spriteCorrectionInPixels = new Vector2(0, 0);

            if (_sprite != null)
            {
                // Only the fraction of the pivot counts. For example, a pivot of 16.5 gives 0.5.
                var pivot = _sprite.pivot - new Vector2(Mathf.Floor(_sprite.pivot.x), Mathf.Floor(_sprite.pivot.y));
                var ratio = pixelsPerUnit / _sprite.pixelsPerUnit;
                spriteCorrection = pivot * ratio;

                spriteCorrectionInPixels = spriteCorrection -
                                           new Vector2(Mathf.Floor(spriteCorrection.x), Mathf.Floor(spriteCorrection.y));

                spriteModX = spriteCorrection.x - spriteCorrectionInPixels.x;
                spriteModY = spriteCorrection.y - spriteCorrectionInPixels.y;
            }

            var newDelta = delta;

            // The value is rounded in pixel space after removing the offsets, the offsets are
            // added back, and the result is scaled to world units.
            newDelta.x = ((Mathf.Round((newDelta.x / unitsPerPixel) - mod.x - spriteCorrectionInPixels.x) + mod.x +
                              spriteCorrectionInPixels.x + spriteModX) *
                          unitsPerPixel);
            newDelta.y = ((Mathf.Round((newDelta.y / unitsPerPixel) - mod.y - spriteCorrectionInPixels.y) + mod.y +
                              spriteCorrectionInPixels.y + spriteModY) *
                          unitsPerPixel);

            transformPosition = newDelta + cameraPosition;

            // Z is kept from the real position so depth sorting is not changed.
            transform.position = new Vector3(transformPosition.x, transformPosition.y, _actualPosition.z);
        }

        private void OnRenderObject()
        {
            // The flag makes sure only a position saved this frame is restored, and is cleared so
            // it is restored only once.
            if (_shouldRestorePosition)
            {
                _shouldRestorePosition = false;

                transform.position = _actualPosition;
            }
        }
    }
}
