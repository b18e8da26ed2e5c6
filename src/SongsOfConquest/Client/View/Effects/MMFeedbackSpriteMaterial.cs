/*
 * Swaps the material on one named layer of a SpriteAnimator for a limited time. Initialization
 * looks up the animator among the owner's children. Play sets the material on the layer named by
 * _spriteLayerName and, unless looping, starts a coroutine that resets it after _duration seconds.
 * Stop and reset restore the layer at once.
 */
using System.Collections;
using MoreMountains.Feedbacks;
using SongsOfConquest.Client.View.Animation;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects {
    [AddComponentMenu("")]
    [FeedbackPath("LavaJuice/SpriteMaterial")]
    [FeedbackHelp("Sets a temporary material on a sprite")]
    public class MMFeedbackSpriteMaterial : MMFeedback {
        [SerializeField] private string _spriteLayerName = "Sprite";
        [SerializeField] private SpriteAnimator _spriteAnimatorTarget;
        [SerializeField] private Material _material;
        [SerializeField] private float _duration = 0.2f;
        [SerializeField] private bool _looping;

        protected override void CustomInitialization(GameObject owner) {
            base.CustomInitialization(owner);
            if (Active) {
                // When the feedback is Active, this replaces any animator assigned in the
                // inspector with the result of the child search.
                _spriteAnimatorTarget = owner.GetComponentInChildren<SpriteAnimator>();
            }
        }

        protected override void CustomPlayFeedback(Vector3 position, float attenuation = 1.0f) {
            if (Active && _spriteAnimatorTarget != null) {
                // If the layer is not found, the ?. skips the call, so a wrong layer name changes
                // nothing.
                _spriteAnimatorTarget.GetLayer(_spriteLayerName)?.TrySetMaterial(_material);
                // A looping material stays in place until stop or reset restores the layer.
                if (!_looping) {
                    StartCoroutine(RestoreMaterialRoutine());
                }
            }
        }

        private IEnumerator RestoreMaterialRoutine() {
            yield return new WaitForSeconds(_duration);
            _spriteAnimatorTarget.GetLayer(_spriteLayerName)?.ResetMaterial();
        }

        protected override void CustomStopFeedback(Vector3 position, float attenuation = 1.0f) {
            base.CustomStopFeedback(position, attenuation);

            if (Active && _spriteAnimatorTarget != null) {
                _spriteAnimatorTarget.GetLayer(_spriteLayerName)?.ResetMaterial();
            }
        }

        protected override void CustomReset() {
            base.CustomReset();

            if (Active && _spriteAnimatorTarget != null) {
                _spriteAnimatorTarget.GetLayer(_spriteLayerName)?.ResetMaterial();
            }
        }
    }
}
