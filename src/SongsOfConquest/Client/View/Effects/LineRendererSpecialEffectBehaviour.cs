/*
 * Draws a beam between an attacker and a defender. Show takes exactly two targets, attacker first.
 * It places and plays the attacker's feedbacks, fixes both ends of the line in world space, and
 * raises OnDamage on the defender at once. Three independent routines then run: the line fades
 * over _fadeDuration, OnComplete fires after _duration, and the object is destroyed after
 * _destroyDelay. Positions come from GetNodeTransform, falling back to the target's tagged effect
 * child, its transform or its world position. Hide stops the feedbacks and then lets the base
 * complete and schedule destruction.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;


namespace SongsOfConquest.Client.View.Effects
{
    [RequireComponent(typeof(MMFeedbacks))]
    public class LineRendererSpecialEffectBehaviour : AbstractSpecialEffectBehaviour
    {
        [SerializeField] private MMFeedbacks _attackerFeedbacks;
        [SerializeField] private LineRenderer _lineRenderer;

        /// <summary>
        /// Where the line starts and where the feedbacks are placed on the attacker.
        /// </summary>
        [SerializeField] private CharacterEffectNode _attackerNode = CharacterEffectNode.RangedWeaponLaunchPosition;
        /// <summary>
        /// Where the line ends on the defender.
        /// </summary>
        [SerializeField] private CharacterEffectNode _destinationNode = CharacterEffectNode.IdleChestPosition;

        [SerializeField] private float _fadeDuration = 0.25f;

        private ISpecialEffectTarget _damageTarget;

        public override void Show(List<ISpecialEffectTarget> targets, bool isFlipped)
        {
            // Any other count logs and returns before anything is enabled or scheduled, so no
            // OnDamage, OnComplete or destruction follows.
            if (targets.Count != 2)
            {
                Debug.LogError("Not correct setup for linerenderer attack effects. Needs two targets");
                return;
            }
            
            // Both ends are set from world positions, so the line must not be offset by this
            // object's own transform.
            _lineRenderer.useWorldSpace = true;
            _lineRenderer.enabled = true;
            var attackerTarget = targets[0];
            _damageTarget = targets[1];
            

            // Initialization may move this object to the attacker's world position, and
            // PlayFeedbacks below receives that position.
            InitFeedbacks(attackerTarget, _attackerFeedbacks);
            
            SetParentAndPosition(attackerTarget, _attackerNode, _attackerFeedbacks.transform);

            Flip(isFlipped, _flippables);
            // Plays at this object's position, not at the feedbacks transform that was just
            // placed.
            _attackerFeedbacks.PlayFeedbacks(transform.position);
            
            // Starts from the world position so that a missing node still leaves a usable
            // endpoint.
            Vector3 damageTargetPosition = _damageTarget.WorldPosition;
            
            var damageTargetTransform = GetNodeTransform(_damageTarget, _destinationNode);
            
            if (damageTargetTransform != null)
            {
                damageTargetPosition = damageTargetTransform.position;
            }
            
            
            // Like the destination, the attacker falls back to its world position when no node is
            // found for it.
            var attackerTransform = GetNodeTransform(attackerTarget, _attackerNode);

            _lineRenderer.SetPosition(0, attackerTransform != null ? attackerTransform.position : attackerTarget.WorldPosition);
            _lineRenderer.SetPosition(1, damageTargetPosition);
            
            // Damage is raised immediately here, not through DelayOnHitRoutine.
            OnDamage.SafeInvoke(_damageTarget);
            

            // With the defaults, the fade ends at 0.25 s, OnComplete fires at 3 s and destruction
            // follows at 4 s.
            StartCoroutine(FadeLineRoutine());
            StartCoroutine(DestroyRoutine(_destroyDelay));
            StartCoroutine(OnCompleteRoutine(_duration));
        }
        
        /// <summary>
        /// Fades alpha linearly from 1 to 0 over _fadeDuration, keeping the start color's RGB for
        /// both ends, and the final assignment ensures full transparency. Example: 0.25 s at 0.05 s
        /// per frame gives alpha 1, 0.8, 0.6, 0.4 and 0.2, then 0. A duration of zero skips
        /// straight to 0.
        /// </summary>
        private IEnumerator FadeLineRoutine()
        {
            float journey = 0f;
            var color = _lineRenderer.startColor;
            
            while (journey < _fadeDuration)
            {
                var percent = Mathf.Clamp01(journey / _fadeDuration);
                
                color.a = 1f - percent;
                
                _lineRenderer.startColor = color;
                _lineRenderer.endColor = color;
                
                journey += Time.deltaTime;
                yield return null;
            }
            
            color.a = 0f;
                
            _lineRenderer.startColor = color;
            _lineRenderer.endColor = color;
        }

        /// <summary>
        /// With a world transform, the target's game object owns the feedbacks. Otherwise this
        /// object is moved to the target's world position and owns them.
        /// </summary>
        private void InitFeedbacks(ISpecialEffectTarget target, MMFeedbacks feedbacks)
        {
            if (target.WorldTransform != null)
            {
                feedbacks.Initialization(target.WorldTransform?.MonoTransform.gameObject);
            }
            else
            {
                transform.position = target.WorldPosition;
                feedbacks.Initialization(gameObject);
            }
        }
        
        /// <summary>
        /// Moves the given transform to the wanted node, using SetDefaultParentAndPosition for None
        /// or a missing node; no parent is assigned. It then moves every positioner child to its
        /// own node on the same target.
        /// </summary>
        private void SetParentAndPosition(ISpecialEffectTarget target, CharacterEffectNode wantedNode, Transform transformToPosition)
        {
            if (wantedNode == CharacterEffectNode.None)
            {
                SetDefaultParentAndPosition(target, transformToPosition);
            }
            else
            {
                Transform effectNode = GetNodeTransform(target, wantedNode);

                if (effectNode != null)
                {
                    transformToPosition.position = effectNode.position;
                }
                else
                {
                    SetDefaultParentAndPosition(target, transformToPosition);
                }
            }
            
            foreach (var characterEffectNodePositioner in _characterEffectNodePositioners)
            {
                Transform nodeTransform = GetNodeTransform(target, characterEffectNodePositioner.CharacterEffectNode);
                // Each positioner's node must resolve to a transform on this target. None never
                // does.
                characterEffectNodePositioner.transform.position = nodeTransform.position;
            }
        }
        
        /// <summary>
        /// Order of preference: the target's tagged effect child, then its transform, then its
        /// world position.
        /// </summary>
        private void SetDefaultParentAndPosition(ISpecialEffectTarget target, Transform transformToPosition)
        {
            if (target.WorldTransform != null)
            {
                var effectNode = target.WorldTransform.MonoTransform.FindChildWithTag("EffectNode");

                if (effectNode != null)
                {
                    transformToPosition.position = effectNode.position;
                    
                    return;
                }

                transformToPosition.position = target.WorldTransform.MonoTransform.position;
            }
            else
            {
                transformToPosition.position = target.WorldPosition;
            
                // Only a warning; the zero position is still used.
                if (target.WorldPosition == Vector3.zero)
                {
                    Debug.LogWarning("Positioning effect at vector3.zero, this should probably have a better position");
                }
            }
        }

        /// <summary>
        /// The feedbacks are stopped before OnComplete listeners run and before destruction is
        /// scheduled.
        /// </summary>
        public override void Hide()
        {
            _attackerFeedbacks.StopFeedbacks();
            base.Hide();
        }
    }
}
