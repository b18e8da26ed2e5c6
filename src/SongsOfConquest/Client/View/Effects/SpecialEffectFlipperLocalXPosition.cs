/*
 * Mirrors this object's local x position about its parent's origin. Reset returns it to the
 * position captured in Awake.
 */
using UnityEngine;


namespace SongsOfConquest.Client.View.Effects
{
    public class SpecialEffectFlipperLocalXPosition : AbstractSpecialEffectFlipper
    {
        private Vector3 _startingPosition = Vector3.zero;

        private void Awake()
        {
            _startingPosition = transform.localPosition;
        }

        public override void Flip()
        {
            // Negates the current x, so two flips cancel. Reset does not depend on how many flips
            // were made.
            Vector3 flippedPos = new Vector3(-transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
            transform.localPosition = flippedPos;
        }

        public override void Reset()
        {
            transform.localPosition = _startingPosition;
        }
    }
}
