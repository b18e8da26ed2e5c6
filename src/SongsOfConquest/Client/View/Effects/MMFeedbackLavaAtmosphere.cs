/*
 * MMFeedbacks step that temporarily moves the global Atmosphere.time toward a target and back.
 * Playing captures the current time. A coroutine then fades to _targetTimeOfDay over
 * _fadeInDuration, holds for _duration, and fades back over _fadeOutDuration. _animating marks the
 * span where the value is displaced, so that OnDestroy can restore it. CustomReset restores the
 * captured time whenever the feedback is active.
 */
using System.Collections;
using Fennelia.AtmosphereNS;
using MoreMountains.Feedbacks;
using UnityEngine;


namespace SongsOfConquest.Client.View.Effects
{
    [AddComponentMenu("")]
    [FeedbackPath("LavaJuice/Atmosphere")]
    [FeedbackHelp("LavaAddition: This will set atmosphere values temporarily")]
    public class MMFeedbackLavaAtmosphere : MMFeedback
    {
        [SerializeField] private float _fadeInDuration = 0.2f;
        [SerializeField] private float _duration = 1.0f;
        [SerializeField] private float _fadeOutDuration = 0.2f;
        [Header("Time of day effect")]
        [Tooltip("The current time represented in a float ranging from 0 to 1, where 0 = night and 1 = day")]
        [SerializeField] private float _targetTimeOfDay;
        
        private float _startTime;
        private bool _animating;

        protected override void CustomPlayFeedback(Vector3 position, float attenuation = 1.0f)
        {
            // Captured even if the coroutine does not start. Playing again mid-animation captures
            // the displaced value, and that value is what the second run returns to.
            _startTime = Atmosphere.time;
          
            if (Active && isActiveAndEnabled)
            {
                StartCoroutine(AnimateTime());
            }
        }

        private IEnumerator AnimateTime()
        {
            _animating = true;
            float journey = 0f;
            
            while (journey < _fadeInDuration)
            {
                var percent = Mathf.Clamp01(journey / _fadeInDuration);
                journey += Time.deltaTime;
                // percent is taken before journey advances. Example: a fade-in of 0.2 at 0.05 s
                // frames sets 0, 0.25, 0.5 and 0.75 of the way, then the target exactly.
                Atmosphere.time = Mathf.Lerp(_startTime, _targetTimeOfDay, percent);
                yield return null;
            }
            
            Atmosphere.time = _targetTimeOfDay;
            
            yield return new WaitForSeconds(_duration);
            
            journey = 0f;
            
            while (journey < _fadeOutDuration)
            {
                var percent = Mathf.Clamp01(journey / _fadeOutDuration);
                journey += Time.deltaTime;
                Atmosphere.time = Mathf.Lerp(_targetTimeOfDay, _startTime, percent);
                yield return null;
            }
            
            Atmosphere.time = _startTime;
            _animating = false;
        }

        private void OnDestroy()
        {
            // Restores the captured time if destruction interrupts the animation partway.
            if (_animating)
            {
                Atmosphere.time = _startTime;
            }
        }

        /// <summary>
        /// Unlike OnDestroy, this restores whether or not _animating is set. The running coroutine
        /// is not stopped here and keeps writing Atmosphere.time on later frames.
        /// </summary>
        protected override void CustomReset()
        {
            base.CustomReset();
            if (Active)
            {
                Atmosphere.time = _startTime;
            }
        }
    }
}
