/*
 * Jitters a transform's local position around the spot it held at initialization. Initialization
 * picks the target, falling back to the owner's transform, and records its local position. Each
 * play starts a coroutine that offsets that position randomly every frame and then puts it back,
 * and reset also puts it back.
 */
using System.Collections;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects {
    [AddComponentMenu("")]
    [FeedbackPath("LavaJuice/ShakeTransform")]
    [FeedbackHelp("This feedback will shake your troops")]
    public class MMFeedbackShakeTransform : MMFeedback {
        [SerializeField] private Transform _shakeTarget;
        [SerializeField] private float _shakeDuration = .2f;
        [SerializeField] private float _shakeAmount = .7f;
        
        private Vector3 _initialLocalPosition;
        
        protected override void CustomInitialization(GameObject owner) {
            if (_shakeTarget == null) {
                _shakeTarget = owner.transform;
            }
            base.CustomInitialization(owner);
            if (Active) {
                _initialLocalPosition = _shakeTarget.transform.localPosition;
            }
        }

        protected override void CustomPlayFeedback(Vector3 position, float attenuation = 1.0f) {
            if (Active && _shakeTarget != null && isActiveAndEnabled) {
                StartCoroutine(Shake());
            }
        }

        private IEnumerator Shake() {
            // Counted down in a copy, so every play shakes for the whole duration.
            var remaining = _shakeDuration;
            while (remaining > 0.0f) {
                // Each frame lands anywhere within a sphere of radius _shakeAmount around the
                // stored position, so the default 0.7 allows an offset of up to 0.7 units in any
                // direction.
                _shakeTarget.localPosition = _initialLocalPosition + (Random.insideUnitSphere * _shakeAmount);
                // With the default 0.2 seconds at 60 frames per second, this loop runs about 12
                // times.
                remaining -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // Restores the exact recorded position so no random offset is left behind.
            _shakeTarget.localPosition = _initialLocalPosition;
        }

        protected override void CustomReset() {
            _shakeTarget.localPosition = _initialLocalPosition;
            base.CustomReset();
        }
    }
}
