/*
 * Drives a SpriteRenderer's color along a gradient over a set time. Play starts a coroutine that
 * samples the gradient by the elapsed fraction each frame and ends on the gradient's last color.
 * Stop and reset snap the sprite back to the gradient's first color.
 */
using System.Collections;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects {
    [AddComponentMenu("")]
    [FeedbackHelp("Sets sprite color over time")]
    [FeedbackPath("LavaJuice/SpriteColor")]
    public class MMFeedbackSpriteColor : MMFeedback {
        [SerializeField] private SpriteRenderer _spriteTarget;
        [SerializeField] private Gradient _gradient;
        [SerializeField] private float _duration = 1.0f;

        protected override void CustomPlayFeedback(Vector3 position, float attenuation = 1.0f) {
            if (Active && _spriteTarget != null) {
                // With zero duration nothing is applied, not even the gradient's end color.
                if (_duration != 0) {
                    StartCoroutine(AnimateColor());
                }
            }
        }

        protected virtual IEnumerator AnimateColor() {
            var journey = 0f;
            while (journey < _duration) {
                // For example, with a duration of 1 and 0.25 seconds elapsed, the gradient is
                // sampled at 0.25.
                var percent = Mathf.Clamp01(journey / _duration);
                _spriteTarget.color = _gradient.Evaluate(percent);
                journey += Time.deltaTime;
                yield return null;
            }

            // Frames rarely land exactly on the duration, so the last sample inside the loop stays
            // below 1; this line sets the exact end color.
            _spriteTarget.color = _gradient.Evaluate(1.0f);
            yield return null;
        }

        protected override void CustomStopFeedback(Vector3 position, float attenuation = 1.0f) {
            base.CustomStopFeedback(position, attenuation);
            if (Active && _spriteTarget != null) {
                _spriteTarget.color = _gradient.Evaluate(0.0f);
            }
        }

        protected override void CustomReset() {
            base.CustomReset();
            if (Active && _spriteTarget != null) {
                _spriteTarget.color = _gradient.Evaluate(0.0f);
            }
        }
    }
}
