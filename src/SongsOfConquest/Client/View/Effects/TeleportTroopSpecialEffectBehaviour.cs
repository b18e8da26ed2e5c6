/*
 * Plays a teleport effect for a troop. Show takes the troop from targets[0] and the destination
 * from targets[1], sets up both feedback sets, flips and places the effect at the troop, schedules
 * the destroy and completion coroutines unless the effect loops, and starts TeleportRoutine. That
 * routine shrinks the troop, waits, moves it to the destination, waits again, grows it back and
 * plays the destination feedbacks there. Hide stops the origin feedbacks before the base cleanup
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects
{
    public class TeleportTroopSpecialEffectBehaviour : AbstractSpecialEffectBehaviour
    {
        // ==================== Serialized Fields ====================
        
        [SerializeField] private MMFeedbacks _originFeedbacks;
        [SerializeField] private MMFeedbacks _destinationFeedbacks;

        [SerializeField] private CharacterEffectNode _characterEffectNode = CharacterEffectNode.None;

        [SerializeField] private bool _parentUnderNode;

        /// <summary>
        /// Seconds the troop stays at zero scale, waited once before the move and once after it.
        /// </summary>
        [SerializeField] private float _troopHiddenDuration = 0.2f;

        private ISpecialEffectTarget _troopTarget;
        private ISpecialEffectTarget _positionTarget;
        
        // ==================== Public Methods ====================

        public override void Show(List<ISpecialEffectTarget> targets, bool isFlipped)
        {
            // targets must hold at least two entries; the second is read only for its world
            // position.
            _troopTarget = targets[0];
            _positionTarget = targets[1];
            
            InitFeedbacks(_troopTarget);
            // The destination feedbacks are owned by their own object because that object is moved
            // to the destination before they play.
            _destinationFeedbacks.Initialization(_destinationFeedbacks.gameObject);
            
            Flip(isFlipped, _flippables);
            SetParentAndPosition(targets[0]);
            
            if (!_isLooping)
            {
                StartCoroutine(DestroyRoutine(_destroyDelay));
                StartCoroutine(OnCompleteRoutine(_duration));
            }

            // The teleport runs whether or not the effect loops.
            StartCoroutine(TeleportRoutine());
        }
        
        private IEnumerator TeleportRoutine()
        {
            _originFeedbacks.PlayFeedbacks(transform.position);
            // With the defaults, the shrink runs from 0 to 0.2 s, the troop jumps at 0.4 s,
            // regrowth starts at 0.6 s and ends at 0.8 s.
            const float scaleDuration = 0.2f;
            _troopTarget.WorldTransform.MonoTransform.DOScale(0f, scaleDuration).SetEase(Ease.InBack);
            yield return new WaitForSeconds(_troopHiddenDuration + scaleDuration);
            // The troop moves while it is at scale zero, so the jump itself is not seen.
            _troopTarget.WorldTransform.Position = _positionTarget.WorldPosition;
            yield return new WaitForSeconds(_troopHiddenDuration);
            _troopTarget.WorldTransform.MonoTransform.DOScale(1f, scaleDuration).SetEase(Ease.OutBack);
            // The feedback object is moved before playing so its effects appear at the
            // destination.
            _destinationFeedbacks.gameObject.transform.position = _positionTarget.WorldPosition;
            _destinationFeedbacks.PlayFeedbacks(_positionTarget.WorldPosition);
        }

        private void InitFeedbacks(ISpecialEffectTarget target)
        {
            // Without a world transform, the effect object itself is placed at the target's world
            // position and used as the feedback owner.
            if (target.WorldTransform != null)
            {
                _originFeedbacks.Initialization(target.WorldTransform?.MonoTransform.gameObject);
            }
            else
            {
                transform.position = target.WorldPosition;
                _originFeedbacks.Initialization(gameObject);
            }
        }

        private void SetParentAndPosition(ISpecialEffectTarget target)
        {
            // An explicitly chosen node is used when it is found on the target; otherwise the
            // default placement applies.
            if (_characterEffectNode == CharacterEffectNode.None)
            {
                SetDefaultParentAndPosition(target);
            }
            else
            {
                Transform nodeTransform = GetNodeTransform(target, _characterEffectNode);

                if (nodeTransform != null)
                {
                    ParentOrPosition(nodeTransform);
                }
                else
                {
                    SetDefaultParentAndPosition(target);
                }
            }

            // Each positioner is moved to its own node on the same target, even when the effect
            // itself was parented elsewhere.
            foreach (var positioner in _characterEffectNodePositioners)
            {
                Transform nodeTransform = GetNodeTransform(target, positioner.CharacterEffectNode);

                positioner.transform.position = nodeTransform.position;
            }
        }

        private void SetDefaultParentAndPosition(ISpecialEffectTarget target)
        {
            if (target.WorldTransform != null)
            {
                // Prefers a child tagged "EffectNode" and falls back to the target's root
                // transform.
                Transform node = target.WorldTransform.MonoTransform.FindChildWithTag("EffectNode");

                if (node != null)
                {
                    ParentOrPosition(node);
                }
                else
                {
                    ParentOrPosition(target.WorldTransform.MonoTransform);
                }
            }
            else
            {
                transform.position = target.WorldPosition;

                // An exact zero position is logged as an error but still used.
                if (target.WorldPosition == Vector3.zero)
                {
                    Debug.LogError("Positioning effect at vector3.zero, this should probably have a better position");
                }
            }
        }

        private void ParentOrPosition(Transform parent)
        {
            // When parented, the effect keeps following the node; otherwise it only copies the
            // node's position once.
            if (_parentUnderNode)
            {
                transform.SetParent(parent);
                transform.Reset();
            }
            else
            {
                transform.position = parent.position;
            }
        }

        public override void Hide()
        {
            _originFeedbacks.StopFeedbacks();
            
            base.Hide();
        }
    }
}
