/*
 * Forwards events from an ISpriteAnimator found on this object or a parent to a subclass. Awake
 * looks the animator up, calls the subclass's Initialize, then subscribes HandleEvent to whichever
 * of the three animator events _type selects, and OnDestroy removes that same subscription. Each
 * incoming id is checked against _ids: a match calls Trigger, and any other id calls Stop with
 * _stopMode unless the mode is None.
 */
using System.Linq;
using UnityEngine;

namespace SongsOfConquest.Client.View.Animation
{
    public abstract class AbstractAnimationTrigger : MonoBehaviour
    {
        // ==================== SerializedFields ====================
        [SerializeField] private TriggerType _type;
        [SerializeField] private StopMode _stopMode;
        /// <summary>
        /// Ids that fire Trigger; with an empty array every event takes the stop branch.
        /// </summary>
        [SerializeField] private string[] _ids;

        // ==================== Protected Fields ====================
        protected ISpriteAnimator _animator;
        // ==================== Enumerators ====================
        protected enum TriggerType
        {
            AnimationStart,
            AnimationEnd,
            Trigger
        }

        protected enum StopMode
        {
            None,
            Gracefully,
            Instantly
        }

        // ==================== Private / Protected Methods ====================
        protected abstract void Initialize();

        protected abstract void Trigger();

        protected abstract void Stop(StopMode mode);
        // ==================== MonoBehaviours ====================

        private void Awake()
        {
            _animator = transform.GetComponentInParent<ISpriteAnimator>();
            
            // Initialize runs after the lookup, so subclasses can already use _animator inside it.
            Initialize();
            
            switch (_type)
            {
                case TriggerType.AnimationStart:
                    _animator.OnAnimationStarted += HandleEvent;
                    break;
                case TriggerType.AnimationEnd:
                    _animator.OnAnimationCompleted += HandleEvent;
                    break;
                case TriggerType.Trigger:
                    _animator.OnEventTrigger += HandleEvent;
                    break;
            }
        }

        private void OnDestroy()
        {
            switch (_type)
            {
                case TriggerType.AnimationStart:
                    _animator.OnAnimationStarted -= HandleEvent;
                    break;
                case TriggerType.AnimationEnd:
                    _animator.OnAnimationCompleted -= HandleEvent;
                    break;
                case TriggerType.Trigger:
                    _animator.OnEventTrigger -= HandleEvent;
                    break;
            }
        }

        private void HandleEvent(string id)
        {
            // For example, with _ids {"hit"} and _stopMode Gracefully, an event "step" calls
            // Stop(Gracefully) and an event "hit" calls Trigger.
            if (!_ids.Contains(id))
            {
                if (_stopMode != StopMode.None)
                {
                    Stop(_stopMode);
                }
                
                return;
            }

            Trigger();
        }
    }
}
