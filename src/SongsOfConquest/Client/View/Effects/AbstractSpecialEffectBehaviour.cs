/*
 * Base component for a visual effect played on one or more targets. A subclass overrides one of
 * the Show overloads, places and mirrors itself, and then starts the protected coroutines here:
 * they raise OnDamage for each target after a delay, raise OnComplete after the effect's duration,
 * and destroy the object after _destroyDelay. OnCompleteRoutine, Hide and OnDisable all use the
 * _completed flag. Because of it, OnDisable does not raise OnComplete a second time after one of
 * the other two has done so. GetNodeTransform is shared by subclasses to find where on a target an
 * effect should sit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace SongsOfConquest.Client.View.Effects
{
    public class AbstractSpecialEffectBehaviour : MonoBehaviour, ISpecialEffectBehaviour
    {
        /// <summary>
        /// Head and Feet are 0 and 1, WeaponImpactPosition is fixed at 3, and the members after it
        /// take 4 through 7, so the value 2 has no member. Unity serializes enum fields as these
        /// integers, so renumbering changes what existing components select.
        /// </summary>
        public enum CharacterEffectNode
        {
            Head,
            Feet,
            WeaponImpactPosition = 3,
            ReceiveDamageImpactPosition,
            RangedWeaponLaunchPosition,
            None,
            IdleChestPosition
        }

        /// <summary>
        /// Looping effects skip the Awake check, and OnDisable neither completes nor destroys them.
        /// </summary>
        [SerializeField] protected bool _isLooping = false;
        [SerializeField] protected bool _useDamageTrigger = false;
        [SerializeField] protected AbstractSpecialEffectFlipper[] _flippables;
        /// <summary>
        /// Children that subclasses move onto the matching node of a target when the effect is
        /// shown.
        /// </summary>
        [SerializeField] protected CharacterEffectNodePositioner[] _characterEffectNodePositioners;
        [SerializeField] protected float _destroyDelay = 4.0f;
        [SerializeField] protected float _duration = 3.0f;
        [SerializeField] protected float _damageTriggerDelay = 1.0f;

        /// <summary>
        /// Set just before OnComplete is raised by OnCompleteRoutine or Hide. OnDisable reads it so
        /// it does not raise OnComplete a second time.
        /// </summary>
        private bool _completed;

        public Action<ISpecialEffectTarget> OnDamage { get; set; }
        public Action<ISpecialEffectBehaviour> OnComplete { get; set; }

        public virtual bool IsLooping
        {
            get => _isLooping;
            set => _isLooping = value;
        }

        /// <summary>
        /// The check only logs an error and changes neither value. With the defaults, 4 against 3
        /// passes; a delay of 3 against a duration of 3 logs for a non-looping effect.
        /// </summary>
        private void Awake()
        {
            if (_destroyDelay <= _duration)
            {
                if (!_isLooping)
                {
                    Debug.LogError("Destroy delay is lower or equal to duration of effect " + name + ". This will result in completion callback not being triggered properly since the effect will be destroyed");   
                }
            }
        }
        
        /// <summary>
        /// Both base overloads do nothing. Calling the overload a subclass did not override shows
        /// nothing and schedules nothing.
        /// </summary>
        public virtual void Show(List<ISpecialEffectTarget> targets, bool isFlipped)
        {
            
        }

        public virtual void Show(ISpecialEffectTarget target, bool isFlipped)
        {
            
        }

        /// <summary>
        /// When isFlipped is true, each flipper's Flip is called; when false, each flipper's Reset
        /// is called, which returns it to the state it captured in its own Awake.
        /// </summary>
        protected void Flip(bool isFlipped, AbstractSpecialEffectFlipper[] flippers)
        {
            foreach (var flipper in flippers)
            {
                if (isFlipped)
                {
                    flipper.Flip();                    
                }
                else
                {
                    flipper.Reset();
                }
            }
        }
        
        /// <summary>
        /// Waits once, then raises OnDamage for every target in list order within the same frame.
        /// </summary>
        protected IEnumerator DelayOnHitRoutine(float delay, List<ISpecialEffectTarget> targets)
        {
            yield return new WaitForSeconds(delay);
            
            foreach (var target in targets)
            {
                OnDamage.SafeInvoke(target);
            }
        }
        
        protected IEnumerator DelayOnHitRoutine(float delay, ISpecialEffectTarget target)
        {
            
            yield return new WaitForSeconds(delay);
            OnDamage.SafeInvoke(target);
        }
        
        /// <summary>
        /// The flag is set before the callback. If a handler disables or destroys this object,
        /// OnDisable then sees completion as already reported.
        /// </summary>
        protected IEnumerator OnCompleteRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            _completed = true;
            OnComplete.SafeInvoke(this);
        }
        
        
        
        /// <summary>
        /// Destroy takes effect at the end of the frame, so pending routines are stopped first. For
        /// a non-looping effect, the destruction still runs OnDisable, which raises OnComplete if
        /// it has not fired yet.
        /// </summary>
        protected IEnumerator DestroyRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            StopAllCoroutines();
            Destroy(gameObject);
        }

        /// <summary>
        /// A non-looping effect that gets disabled completes, unless it already has, and destroys
        /// itself at once. Looping effects survive being disabled.
        /// </summary>
        private void OnDisable()
        {
            if (!_isLooping)
            {
                // If DestroyRoutine or an external disable happens before OnCompleteRoutine, this
                // is where completion gets reported.
                if (!_completed)
                {
                    OnComplete.SafeInvoke(this);
                }
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// OnComplete fires immediately, and not again when OnDisable runs during destruction.
        /// Coroutines cannot start on an inactive object, so that case destroys at once.
        /// </summary>
        public virtual void Hide()
        {
            // Set before the callback for the same reason as in OnCompleteRoutine.
            _completed = true;
            OnComplete.SafeInvoke(this);
            
            if (isActiveAndEnabled)
            {
                StartCoroutine(DestroyRoutine(_destroyDelay));
            }
            else
            {
                StopAllCoroutines();
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Prefers the target's CharacterNodes. Only when that is null does it look under the world
        /// transform for a child tagged "EffectNode". The result is null for None, for a value with
        /// no case, or when neither source yields a node, and callers supply their own fallback.
        /// With the CharacterNodes class in this folder, each getter falls back to the character's
        /// own transform.
        /// </summary>
        public static Transform GetNodeTransform(ISpecialEffectTarget target, CharacterEffectNode wantedNode)
        {
            Transform effectNode = null;
            if (target.CharacterNodes != null)
            {
                switch (wantedNode)
                {
                    case CharacterEffectNode.Head:
                        effectNode = target.CharacterNodes.HeadNode;
                        break;
                    case CharacterEffectNode.Feet:
                        effectNode = target.CharacterNodes.FeetNode;
                        break;
                    case CharacterEffectNode.WeaponImpactPosition:
                        effectNode = target.CharacterNodes.MeleeWeaponImpactNode;
                        break;
                    case CharacterEffectNode.ReceiveDamageImpactPosition:
                        effectNode = target.CharacterNodes.ReceiveDamageNode;
                        break;
                    case CharacterEffectNode.RangedWeaponLaunchPosition:
                        effectNode = target.CharacterNodes.RangedWeaponLaunchNode;
                        break;
                    // None deliberately leaves the result null, the same as a missing node.
                    case CharacterEffectNode.None:

                        break;
                    case CharacterEffectNode.IdleChestPosition:
                        effectNode = target.CharacterNodes.IdleChestNode;
                        break;
                }
            }
            else if (target.WorldTransform != null)
            {
                // The tag must match the one SetDefaultParentAndPosition searches for.
                var childWithTag = target.WorldTransform.MonoTransform.FindChildWithTag("EffectNode");

                if (childWithTag != null)
                {
                    effectNode = childWithTag;
                }
            }

            return effectNode;
        }
    }
}
