/*
 * Shows a SimpleSpriteAnimator only while a named animation plays. Initialization stops and hides
 * an assigned target, or else searches the owner's children for one. Play activates the object,
 * subscribes to its completion and starts the clip. Completion unsubscribes and hides the object
 * again through CustomReset, while stop halts and hides the target directly.
 */
using MoreMountains.Feedbacks;
using SongsOfConquest.Client.View.Animation;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects {
    [AddComponentMenu("")]
    [FeedbackHelp("Plays an animation on a SimpleSpriteAnimator")]
    [FeedbackPath("LavaJuice/SimpleSpriteAnimator")]
    public class MMFeedbackSimpleSpriteAnimator : MMFeedback {
        [SerializeField] private SimpleSpriteAnimator _spriteAnimatorTarget;
        [SerializeField] private string _animationName = string.Empty;

        protected override void CustomInitialization(GameObject owner) {
            if (_spriteAnimatorTarget != null) {
                // A target set in the inspector starts hidden, but one found by the child search
                // below is left as it was found.
                _spriteAnimatorTarget.Stop();
                _spriteAnimatorTarget.gameObject.SetActive(false);
            }
            base.CustomInitialization(owner);
            if (Active && _spriteAnimatorTarget == null) {
                _spriteAnimatorTarget = owner.GetComponentInChildren<SimpleSpriteAnimator>();
            }
        }

        protected override void CustomPlayFeedback(Vector3 position, float attenuation = 1.0f) {
            if (Active && _spriteAnimatorTarget != null) {
                _spriteAnimatorTarget.gameObject.SetActive(true);
                // A handler is added on every play, and HandleComplete removes one when the
                // animation completes.
                _spriteAnimatorTarget.OnComplete += HandleComplete;
                _spriteAnimatorTarget.Play(_animationName);
            }
        }

        private void HandleComplete() {
            _spriteAnimatorTarget.OnComplete -= HandleComplete;
            CustomReset();
        }

        protected override void CustomStopFeedback(Vector3 position, float attenuation = 1.0f) {
            base.CustomStopFeedback(position, attenuation);
            if (Active && _spriteAnimatorTarget != null) {
                _spriteAnimatorTarget.Stop();
                _spriteAnimatorTarget.gameObject.SetActive(false);
            }
        }
        
        protected override void CustomReset() {
            base.CustomReset();
            if (Active && _spriteAnimatorTarget != null) {
                _spriteAnimatorTarget.gameObject.SetActive(false);
            }
        }
    }
}
