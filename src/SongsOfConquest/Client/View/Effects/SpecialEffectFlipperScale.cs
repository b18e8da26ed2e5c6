/*
 * Mirrors this object and its children horizontally by negating local x scale. Reset restores the
 * scale captured in Awake.
 */
using UnityEngine;


namespace SongsOfConquest.Client.View.Effects
{
    public class SpecialEffectFlipperScale : AbstractSpecialEffectFlipper
    {
        private Vector3 _startingScale = Vector3.one;

        private void Awake()
        {
            _startingScale = transform.localScale;
        }

        public override void Flip()
        {
            // Relative to the current scale, so two Flip calls cancel out.
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }

        public override void Reset()
        {
            transform.localScale = _startingScale;
        }
    }
}
