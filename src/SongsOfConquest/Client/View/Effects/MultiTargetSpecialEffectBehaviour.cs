/*
 * Plays one MMFeedbacks set per target, paired by list index, and then tears the whole effect
 * down. Show first checks that the counts match. For each index it initializes that feedback set
 * at its target, moves the node positioner at the same index onto the target's effect node,
 * optionally parents it there, and plays it. Afterwards it schedules destruction of all feedback
 * objects and itself after _destroyDelay, and runs the completion routine after _duration.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace SongsOfConquest.Client.View.Effects {
    public class MultiTargetSpecialEffectBehaviour : AbstractSpecialEffectBehaviour {
        [SerializeField] private List<MMFeedbacks> _mmFeedbacks;
        [Tooltip("The index of the feedbacks to parent under it's target")]
        [SerializeField] private List<int> _indexToParentUnderTarget;

        public override void Show(List<ISpecialEffectTarget> targets, bool isFlipped) {
            // Targets map to feedbacks by index, so a count mismatch means nothing plays at all.
            if (targets.Count != _mmFeedbacks.Count) {
                Debug.LogWarning("MultiTargetSpecialEffectBehaviour expects same amount of targets as there are mmfeedbacks");
                return;
            }
            for (var feedbackIndex = 0; feedbackIndex < _mmFeedbacks.Count; feedbackIndex++) {
                var mmFeedback = _mmFeedbacks[feedbackIndex];

                InitFeedbacks(targets[feedbackIndex], mmFeedback);
                // _characterEffectNodePositioners is read at the same index, so it needs at least
                // as many entries as _mmFeedbacks.
                SetNodePosition(targets[feedbackIndex], _characterEffectNodePositioners[feedbackIndex],
                    _indexToParentUnderTarget.Contains(feedbackIndex));
                mmFeedback.PlayFeedbacks();
            }
            StartCoroutine(DestroyAllRoutine(_destroyDelay));
            StartCoroutine(OnCompleteRoutine(_duration));
        }

        private IEnumerator DestroyAllRoutine(float delay) {
            yield return new WaitForSeconds(delay);
            foreach (var mmFeedback in _mmFeedbacks) {
                mmFeedback.StopAllCoroutines();
                Destroy(mmFeedback.gameObject);
            }
            Destroy(gameObject);
        }

        private void InitFeedbacks(ISpecialEffectTarget target, MMFeedbacks mmFeedbacks) {
            mmFeedbacks.transform.position = target.WorldPosition;
            // The feedbacks take the target's own transform object as owner when one exists,
            // otherwise this effect's object; in both cases they are first placed at the target's
            // world position.
            if (target.WorldTransform != null) {
                mmFeedbacks.Initialization(target.WorldTransform?.MonoTransform.gameObject);
            } else {
                mmFeedbacks.Initialization(gameObject);
            }
        }

        private void SetNodePosition(ISpecialEffectTarget target, CharacterEffectNodePositioner nodePositioner, bool setAsParent) {
            // A target without character nodes just gets the positioner placed at its world
            // position and never parented.
            if (target.CharacterNodes == null) {
                nodePositioner.transform.position = target.WorldPosition;
                return;
            }
            var effectNodeTransform = GetNodeTransform(target, nodePositioner.CharacterEffectNode);
            nodePositioner.transform.position = effectNodeTransform.position;
            if (setAsParent) {
                // Parenting makes the positioner follow the node as the character moves; this
                // applies only to indices listed in _indexToParentUnderTarget.
                nodePositioner.transform.SetParent(effectNodeTransform);
            }
        }

        public override void Hide() {
            foreach (var mmFeedback in _mmFeedbacks) {
                mmFeedback.StopFeedbacks();
            }
            base.Hide();
        }
    }
}
