/*
 * Swaps two troops' places with an animation. Show records both troops' scales and destinations,
 * initialises four feedback sets and starts three coroutines together. SwapRoutine plays the
 * origin feedbacks, shrinks both troops to zero, waits, and then fires a projectile from each
 * troop's chest node toward the other troop. It then moves each troop transform to its destination
 * while the troop is still invisible. Each projectile arrival scales its troop back up and plays
 * the destination feedbacks. Destruction and completion run on their own timers from Show, not on
 * projectile arrival.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects
{
    public class SwapTroopSpecialEffectBehaviour : AbstractSpecialEffectBehaviour
    {
        [Header("Common settings")] 
        [SerializeField] private float _scaleDownDuration = 0.1f;
        [SerializeField] private float _scaleUpDuration = 0.1f;
        [SerializeField] private float _waitBeforeProjectileStart = 0.1f;
        
        [Header("Troop1")]
        [SerializeField] private MMFeedbacks _originTarget1Feedbacks;
        [SerializeField] private MMFeedbacks _destinationTarget1Feedbacks;
        [SerializeField] private Projectile _projectile1;
        
        [Header("Troop2")]
        [SerializeField] private MMFeedbacks _originTarget2Feedbacks;
        [SerializeField] private MMFeedbacks _destinationTarget2Feedbacks;
        [SerializeField] private Projectile _projectile2;
        
        
        private ISpecialEffectTarget _troopTarget1;
        private ISpecialEffectTarget _troopTarget2;
        
        private Vector3 _target1DestinationPosition;
        private Vector3 _target2DestinationPosition;

        private Vector3 _troop1StartScale;
        private Vector3 _troop2StartScale;
        
        public override void Show(List<ISpecialEffectTarget> targets, bool isFlipped)
        {
            // At least two targets, each with a WorldTransform, are required; any further targets
            // are ignored.
            _troopTarget1 = targets[0];
            _troopTarget2 = targets[1];
            
            // Scales are saved before the shrink tween so the arrival handlers can restore them.
            _troop1StartScale = _troopTarget1.WorldTransform.MonoTransform.localScale;
            _troop2StartScale = _troopTarget2.WorldTransform.MonoTransform.localScale;
            
           
            InitFeedbacks(_troopTarget1, _originTarget1Feedbacks);
            InitFeedbacks(_troopTarget2, _originTarget2Feedbacks);
            
            // Troop 1 lands where troop 2 stood, so its destination feedbacks bind to troop 2's
            // object and position, and the reverse holds for troop 2.
            InitFeedbacks(_troopTarget2, _destinationTarget1Feedbacks);
            InitFeedbacks(_troopTarget1, _destinationTarget2Feedbacks);
            
            //flip positions for there destination
            _target1DestinationPosition = _troopTarget2.WorldPosition;
            // Both positions are read here, before SwapRoutine moves the troops, so each troop
            // keeps the other's starting point.
            _target2DestinationPosition = _troopTarget1.WorldPosition;


            // The projectiles stay hidden until both troops have shrunk.
            _projectile1.gameObject.SetActive(false);
            _projectile2.gameObject.SetActive(false);
            
            // All three timers start at the same moment.
            StartCoroutine(DestroyRoutine(_destroyDelay));
            StartCoroutine(OnCompleteRoutine(_duration));
            StartCoroutine(SwapRoutine());
        }

        IEnumerator SwapRoutine()
        {
            _originTarget1Feedbacks.PlayFeedbacks(transform.position);
            _originTarget2Feedbacks.PlayFeedbacks(transform.position);

            _projectile1.transform.position = _troopTarget1.CharacterNodes.IdleChestNode.position;
            _projectile2.transform.position = _troopTarget2.CharacterNodes.IdleChestNode.position;
            
            _troopTarget1.WorldTransform.MonoTransform.DOScale(0, _scaleDownDuration).SetEase(Ease.InBack);
            _troopTarget2.WorldTransform.MonoTransform.DOScale(0, _scaleDownDuration).SetEase(Ease.InBack);
            
            _troopTarget1.WorldTransform.MonoTransform.name = "troop 1";
            _troopTarget2.WorldTransform.MonoTransform.name = "troop 2";
            
            // With the default values, the projectiles appear 0.1 + 0.1 = 0.2 seconds after the
            // shrink starts.
            yield return new WaitForSeconds(_scaleDownDuration);
            yield return new WaitForSeconds(_waitBeforeProjectileStart);

            _projectile1.gameObject.SetActive(true);
            _projectile2.gameObject.SetActive(true);
            
            // Subscribed only now, just before launch, and removed again on arrival or in Hide.
            _projectile1.OnReachedDestination += HandleProjectile1ReachedDestination;
            _projectile2.OnReachedDestination += HandleProjectile2ReachedDestination;

            _projectile1.StartProjectile(_target1DestinationPosition);
            _projectile2.StartProjectile(_target2DestinationPosition);

            // Troops are moved right after launch while still at scale zero, so they reappear at
            // their new places only when their projectile arrives.
            _troopTarget1.WorldTransform.Position = _target1DestinationPosition;
            _troopTarget2.WorldTransform.Position = _target2DestinationPosition;
        }

        /// <summary>
        /// Unsubscribes itself so the regrow and feedbacks run once per swap. The feedbacks play at
        /// the troop's already updated position.
        /// </summary>
        private void HandleProjectile1ReachedDestination()
        {
            _projectile1.OnReachedDestination -= HandleProjectile1ReachedDestination;
            _troopTarget1.WorldTransform.MonoTransform.DOScale(_troop1StartScale, _scaleUpDuration).SetEase(Ease.OutBack);
            _destinationTarget1Feedbacks.PlayFeedbacks(_troopTarget1.WorldPosition);
        }
        
        private void HandleProjectile2ReachedDestination()
        {
            _projectile2.OnReachedDestination -= HandleProjectile2ReachedDestination;
            _troopTarget2.WorldTransform.MonoTransform.DOScale(_troop2StartScale, _scaleUpDuration).SetEase(Ease.OutBack);
            _destinationTarget2Feedbacks.PlayFeedbacks(_troopTarget2.WorldPosition);
        }
        

        /// <summary>
        /// In both branches the feedbacks' own transform is moved to the target's world position.
        /// </summary>
        private void InitFeedbacks(ISpecialEffectTarget target, MMFeedbacks feedbacks)
        {
            if (target.WorldTransform != null)
            {
                feedbacks.Initialization(target.WorldTransform?.MonoTransform.gameObject);
            }
            else
            {
                feedbacks.Initialization(gameObject);
            }
            feedbacks.transform.position = target.WorldPosition;
        }

        public override void Hide()
        {
            // Unsubscribing first keeps a projectile that arrives late from rescaling a troop or
            // playing feedbacks after the effect is hidden.
            _projectile1.OnReachedDestination -= HandleProjectile1ReachedDestination;
            _projectile2.OnReachedDestination -= HandleProjectile2ReachedDestination;
            _originTarget1Feedbacks.StopFeedbacks();
            _originTarget2Feedbacks.StopFeedbacks();
            _destinationTarget1Feedbacks.StopFeedbacks();
            _destinationTarget2Feedbacks.StopFeedbacks();
            base.Hide();
        }
    }
}
