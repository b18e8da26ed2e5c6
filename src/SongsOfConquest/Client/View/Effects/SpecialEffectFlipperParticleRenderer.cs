/*
 * Flips particles horizontally by setting the renderer's flip x from its value at Awake. Reset
 * restores that value.
 */
using UnityEngine;


namespace SongsOfConquest.Client.View.Effects
{
    public class SpecialEffectFlipperParticleRenderer : AbstractSpecialEffectFlipper
    {
        [SerializeField] private ParticleSystemRenderer _particleSystemRenderer;
        private float _startValue;

        private void Awake()
        {
            _startValue = _particleSystemRenderer.flip.x;
        }

        public override void Flip()
        {
            Vector3 newFlip = Vector3.zero;
            
            // A zero start flips to 1; any non-zero start flips to 0. Repeated calls give the same
            // result, and flip y and z become 0 in both methods.
            if (_startValue == 0.0f)
            {
                newFlip = new Vector3(1, 0, 0);
            }

            _particleSystemRenderer.flip = newFlip;
        }

        public override void Reset()
        {
            _particleSystemRenderer.flip = new Vector3(_startValue, 0.0f, 0.0f);
        }
    }
}
