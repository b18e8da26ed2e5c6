/*
 * Plays an MMFeedbacks effect on one target, with the same steps as the ranged variant: initialise
 * the feedbacks from the target, flip, place the effect, then play at the resulting position. If
 * the object is inactive after playing, it raises completion and destroys itself at once instead
 * of starting coroutines. Otherwise the delayed damage hit goes to the same target, and
 * non-looping instances schedule their own destruction and completion. When it is not parented,
 * the effect sits slightly lower on z than the node.
 */
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects
{
    [RequireComponent(typeof(MMFeedbacks))]
    public class SingleSpecialEffectBehaviour :  AbstractSpecialEffectBehaviour
    {
        [SerializeField] CharacterEffectNode _characterEffectNode = CharacterEffectNode.None;
        [SerializeField] MMFeedbacks _mmFeedbacks;
        [SerializeField] bool _parentUnderNode;

        public override void Show(List<ISpecialEffectTarget> targets, bool isFlipped)
        {
            // Only the first element is used, and an empty list throws
            // ArgumentOutOfRangeException.
            Show(targets[0], isFlipped);
        }

        public override void Show(ISpecialEffectTarget target, bool isFlipped)
        {
            InitFeedbacks(target);
            
            Flip(isFlipped, _flippables);
            SetParentAndPosition(target);
            
            
            _mmFeedbacks.PlayFeedbacks(transform.position);

            // Unity cannot start coroutines on an inactive object, so completion is raised
            // directly. The manager is still told the effect ended and the object does not linger.
            if (!gameObject.activeSelf || !gameObject.activeInHierarchy || !isActiveAndEnabled)
            {
                OnComplete.SafeInvoke(this);
                Destroy(gameObject);
                return;
            }
            
            if (_useDamageTrigger)
            {
                // Damage is reported for the single target after _damageTriggerDelay.
                StartCoroutine(DelayOnHitRoutine(_damageTriggerDelay, target));
            }

            if (!_isLooping)
            {
                StartCoroutine(DestroyRoutine(_destroyDelay));
                StartCoroutine(OnCompleteRoutine(_duration));
            }
        }

        /// <summary>
        /// With a transform, the feedbacks are bound to the target's game object. Without one, the
        /// effect first moves to the target's point and binds to itself.
        /// </summary>
        private void InitFeedbacks(ISpecialEffectTarget target)
        {
            if (target.WorldTransform != null)
            {
                _mmFeedbacks.Initialization(target.WorldTransform?.MonoTransform.gameObject);
            }
            else
            {
                transform.position = target.WorldPosition;
                _mmFeedbacks.Initialization(gameObject);
            }
        }

        /// <summary>
        /// A configured node that resolves to null falls back to the default placement. Positioner
        /// children are then moved onto their matching nodes of the same target.
        /// </summary>
        private void SetParentAndPosition(ISpecialEffectTarget target)
        {
            if (_characterEffectNode == CharacterEffectNode.None)
            {
                SetDefaultParentAndPosition(target);
            }
            else
            {
                Transform effectTransform = GetNodeTransform(target, _characterEffectNode);
                if (effectTransform != null)
                {
                    ParentOrPosition(effectTransform);
                }
                else
                {
                    SetDefaultParentAndPosition(target);
                }
            }
            foreach (var characterEffectNodePositioner in _characterEffectNodePositioners)
            {
                Transform characterNodeTransform = GetNodeTransform(target, characterEffectNodePositioner.CharacterEffectNode);
                characterEffectNodePositioner.transform.position = characterNodeTransform.position;
            }
        }

        /// <summary>
        /// Search order is a child tagged "EffectNode", then the target transform itself, then the
        /// bare world position. Only the last case logs an error when the point is the origin.
        /// </summary>
        private void SetDefaultParentAndPosition(ISpecialEffectTarget target)
        {

            if (target.WorldTransform != null)
            {
                Transform effectNodeInChildren = target.WorldTransform.MonoTransform.FindChildWithTag("EffectNode");
                if (effectNodeInChildren != null)
                {
                    ParentOrPosition(effectNodeInChildren);
                }
                else
                {
                    ParentOrPosition(target.WorldTransform.MonoTransform);
                }
            }
            else
            {
                transform.position = target.WorldPosition;
                if (target.WorldPosition == Vector3.zero)
                {
                    Debug.LogError("Positioning effect at vector3.zero, this should probably have a better position");
                }
                
            }
        }

        private void ParentOrPosition(Transform parent)
        {
            // Parenting makes the effect follow the node. The effect's transform is reset after
            // re-parenting.
            if (_parentUnderNode)
            {
                transform.SetParent(parent);
                transform.Reset();
            }
            else
            {
                var pos = parent.position;
                // Example: a node at (2, 1, 5) puts the effect at (2, 1, 4.99).
                pos.z = pos.z - 0.01f;
            
                transform.position = pos;
            }
        }

        public override void Hide()
        {
            // Stops the feedbacks before the base hide runs.
            _mmFeedbacks.StopFeedbacks();
            base.Hide();
        }
    }
}
