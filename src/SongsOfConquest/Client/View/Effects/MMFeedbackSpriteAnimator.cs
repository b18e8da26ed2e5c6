/*
 * Switches a SpriteAnimator to a named clip and moves it to another clip when that clip finishes.
 * Initialization finds the animator if none is assigned, records its current clip as the one to
 * return to, and subscribes HandleComplete. Play starts the effect clip, and completion of that
 * clip switches to either the configured post clip or the recorded one. Stop and reset both return
 * the animator to the recorded clip.
 */
using MoreMountains.Feedbacks;
using SongsOfConquest.Client.View.Animation;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects {
    [AddComponentMenu("")]
    [FeedbackHelp("Sets an animation on a SpriteAnimator then (optionally) goes back to previous animation")]
    [FeedbackPath("LavaJuice/SpriteAnimator")]
    public class MMFeedbackSpriteAnimator : MMFeedback {
        [SerializeField] private SpriteAnimator _spriteAnimatorTarget;
        [SerializeField] private string _animationName = string.Empty;
        [SerializeField] private bool _setPostAnimation;
        [SerializeField] private string _postAnimationName = string.Empty;
        
        /// <summary>
        /// Captured once at initialization, so a clip the animator switches to later is not what
        /// stop or reset return to.
        /// </summary>
        private string _animationBeforeEffect = string.Empty;
        
        protected override void CustomInitialization(GameObject owner) {
            base.CustomInitialization(owner);

            if (Active) {
                if (_spriteAnimatorTarget == null) {
                    _spriteAnimatorTarget = owner.GetComponentInChildren<SpriteAnimator>();
                }
                
                if (_spriteAnimatorTarget != null) {
                    _animationBeforeEffect = _spriteAnimatorTarget.CurrentClipName;
                    // Subscribed once here and removed only in OnDestroy, so every OnComplete from
                    // the target runs HandleComplete, which acts only on this feedback's clip.
                    _spriteAnimatorTarget.OnComplete += HandleComplete;
                }
            }
        }

        private void OnDestroy() {
            if (_spriteAnimatorTarget != null) {
                _spriteAnimatorTarget.OnComplete -= HandleComplete;
            }
        }

        private void HandleComplete() {
            // Completions are checked by the current clip name, so a clip other than
            // _animationName finishing leaves the animator alone.
            if (_spriteAnimatorTarget != null && _spriteAnimatorTarget.CurrentClipName == _animationName) {
                // When _setPostAnimation is true the animator goes to _postAnimationName; when
                // false it returns to the clip recorded at initialization.
                _spriteAnimatorTarget.Play(_setPostAnimation ? _postAnimationName : _animationBeforeEffect);
            }
        }

        protected override void CustomPlayFeedback(Vector3 position, float attenuation = 1.0f) {
            if (Active && _spriteAnimatorTarget != null) {
                _spriteAnimatorTarget.Play(_animationName);
            }
        }

        protected override void CustomStopFeedback(Vector3 position, float attenuation = 1.0f) {
            base.CustomStopFeedback(position, attenuation);
            if (Active && _spriteAnimatorTarget != null) {
                _spriteAnimatorTarget.Play(_animationBeforeEffect);
            }
        }

        protected override void CustomReset() {
            base.CustomReset();
            if (Active && _spriteAnimatorTarget != null) {
                _spriteAnimatorTarget.Play(_animationBeforeEffect);
            }
        }
    }
}
