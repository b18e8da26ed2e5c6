/*
 * Plays a ranged attack: feedbacks at the attacker, a projectile flown to the damage target, and
 * an OnDamage event when the projectile arrives. Show takes exactly two targets, the attacker
 * first and the damage target second. It initializes and positions the attacker feedbacks, flips
 * the flippables and plays the feedbacks. It then launches the projectile from the attacker
 * feedbacks' position toward the target's destination node, or toward its world position.
 * Non-looping effects schedule their own destruction and completion, and Hide stops the feedbacks
 * and detaches the arrival handler.
 */
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace SongsOfConquest.Client.View.Effects {
    [RequireComponent(typeof(MMFeedbacks))]
    public class ProjectileSpecialEffectBehaviour : AbstractSpecialEffectBehaviour {

        [Header("Attacker")]
        [SerializeField] private CharacterEffectNode _attackerNode = CharacterEffectNode.RangedWeaponLaunchPosition;
        [SerializeField] private MMFeedbacks _attackerFeedbacks;
        
        [SerializeField] private CharacterEffectNode _destinationNode = CharacterEffectNode.IdleChestPosition;

        [SerializeField] private GameObject _customImpactPrefab;

        [Header("Common")]
        [SerializeField] private Projectile _projectile;
        
        /// <summary>
        /// Stored by Show so the arrival handler can report which target was hit.
        /// </summary>
        private ISpecialEffectTarget _damageTarget;

        public override void Show(List<ISpecialEffectTarget> targets, bool isFlipped) {
            if (targets.Count != 2) {
                Debug.LogError("Not correct setup for ranged attack effects. Needs two targets");
                return;
            }

            var attackerTarget = targets[0];
            _damageTarget = targets[1];
            
            InitFeedbacks(attackerTarget, _attackerFeedbacks);
            
            SetParentAndPosition(attackerTarget, _attackerNode, _attackerFeedbacks.transform);
            
            Flip(isFlipped, _flippables);
            
            // Played at this component's position, which InitFeedbacks moves onto the attacker
            // only when the attacker has no transform.
            _attackerFeedbacks.PlayFeedbacks(transform.position);
            
            Vector3 destination = _damageTarget.WorldPosition;
            var nodeTransform = GetNodeTransform(_damageTarget, _destinationNode);
            // The destination node is used when found; otherwise the projectile aims at the
            // target's world position.
            if (nodeTransform != null) {
                destination = nodeTransform.position;
            }
            _projectile.transform.position = _attackerFeedbacks.transform.position;
            _projectile.StartProjectile(destination);
            _projectile.OnReachedDestination += HandleReachedDestination;

            // Looping effects schedule neither routine here.
            if (_isLooping == false) {
                StartCoroutine(DestroyRoutine(_destroyDelay));
                StartCoroutine(OnCompleteRoutine(_duration));
            }
        }

        private void HandleReachedDestination() {
            if (_customImpactPrefab != null) {
                var impact = Instantiate(_customImpactPrefab, _projectile.transform.position, Quaternion.identity);
                // The impact object is removed 1.5 seconds after it spawns, regardless of how long
                // this effect lives.
                Destroy(impact, 1.5f);
            }
            OnDamage?.Invoke(_damageTarget);
        }

        private void InitFeedbacks(ISpecialEffectTarget target, MMFeedbacks feedbacks) {
            if (target.WorldTransform != null) {
                feedbacks.Initialization(target.WorldTransform?.MonoTransform.gameObject);
            } else {
                transform.position = target.WorldPosition;
                feedbacks.Initialization(gameObject);
            }
        }

        private void SetParentAndPosition(ISpecialEffectTarget target, CharacterEffectNode wantedNode, Transform transformToPosition) {
            // Only positions are set and nothing is reparented; None, or a node the target lacks,
            // falls back to the default placement.
            if (wantedNode == CharacterEffectNode.None) {
                SetDefaultParentAndPosition(target, transformToPosition);
            } else {
                var nodeTransform = GetNodeTransform(target, wantedNode);
                if (nodeTransform != null) {
                    transformToPosition.position = nodeTransform.position;
                } else {
                    SetDefaultParentAndPosition(target, transformToPosition);
                }
            }
            
            // Every node positioner is then moved to the matching node on the attacker, separately
            // from transformToPosition.
            foreach (var nodePositioner in _characterEffectNodePositioners) {
                var nodeTransform = GetNodeTransform(target, nodePositioner.CharacterEffectNode);
                nodePositioner.transform.position = nodeTransform.position;
            }
        }

        private void SetDefaultParentAndPosition(ISpecialEffectTarget target, Transform transformToPosition) {
            if (target.WorldTransform != null) {
                // A child found with the EffectNode tag is preferred over the transform's own
                // position.
                var effectNode = target.WorldTransform.MonoTransform.FindChildWithTag("EffectNode");
                if (effectNode != null) {
                    transformToPosition.position = effectNode.position;
                } else {
                    transformToPosition.position = target.WorldTransform.MonoTransform.position;
                }
            } else {
                transformToPosition.position = target.WorldPosition;
                // This only logs an error; the effect still plays at the origin.
                if (target.WorldPosition == Vector3.zero) {
                    Debug.LogError("Positioning effect at vector3.zero, this should probably have a better position");
                }
            }
        }

        public override void Hide() {
            _attackerFeedbacks.StopFeedbacks();
            // Detaching here keeps a projectile that lands after Hide from raising OnDamage
            // through this effect.
            _projectile.OnReachedDestination -= HandleReachedDestination;
            base.Hide();
        }
    }
}
