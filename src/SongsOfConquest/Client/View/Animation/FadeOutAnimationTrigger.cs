/*
 * Fades a sprite's alpha up when triggered and down when stopped, each after its own delay and
 * over its own duration. Trigger and a graceful Stop only schedule DoStart or DoStop through
 * Invoke, and those only set the mode. Update then steps alpha each frame until it passes 1 or 0,
 * and the mode returns to Idle. An instant Stop bypasses this by setting alpha and mode directly.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace SongsOfConquest.Client.View.Animation
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class FadeOutAnimationTrigger : AbstractAnimationTrigger
    {
        private SpriteRenderer _spriteRenderer;
        /// <summary>
        /// _start configures the fade-in and _stop the fade-out. Each has a delay before the mode
        /// changes and the seconds a full 0-to-1 change takes.
        /// </summary>
        [SerializeField] private Settings _start;
        [SerializeField] private Settings _stop;

        /// <summary>
        /// Idle makes Update do nothing, so alpha stays wherever it was last set.
        /// </summary>
        private Mode _mode;


        [Serializable]
        private class Settings
        {
            public float Delay;
            public float Duration = 1f;
        }

        private enum Mode
        {
            Idle,
            Start,
            Stop
        }
        
        protected override void Initialize()
        {
            _spriteRenderer = transform.GetComponent<SpriteRenderer>();
        }

        protected override void Trigger()
        {
            Invoke(nameof(DoStart), _start.Delay);
        }

        private void DoStart()
        {
            SetMode(Mode.Start);
        }

        protected override void Stop(StopMode mode)
        {
            // An instant stop snaps alpha to zero and goes idle, and cancels a DoStart or DoStop
            // that is still pending from Invoke.
            if (mode == StopMode.Instantly)
            {
                CancelInvoke();
                SetAlpha(0f);
                _mode = Mode.Idle;
            }
            else
            {
                // A graceful stop leaves any DoStart still pending from Invoke in place.
                Invoke(nameof(DoStop), _stop.Delay);
            }
        }
        private void DoStop()
        {
            SetMode(Mode.Stop);
        }

        private void SetMode(Mode mode)
        {
            _mode = mode;
        }

        private void Update()
        {
            if (_mode == Mode.Idle)
            {
                return;
            }

            // Example: in Stop mode with a duration of 0.5 and deltaTime of 0.02, delta is -1 ×
            // 0.02 / 0.5 = -0.04 per frame.
            var delta = _mode == Mode.Start ? 1f : -1f;
            var duration = _mode == Mode.Start ? _start.Duration : _stop.Duration;
            delta *= Time.deltaTime / duration;
            var alpha = _spriteRenderer.color.a + delta;
            
            // The frame that crosses a bound switches to Idle, but the value past the bound, such
            // as 1.02 or -0.03, is still written below without clamping.
            if (_mode == Mode.Stop && alpha < 0f || _mode == Mode.Start && alpha > 1f)
            {
                _mode = Mode.Idle;
            }
            
            SetAlpha(alpha);
        }

        private void SetAlpha(float alpha)
        {
            // The red, green and blue channels are kept, and only alpha is replaced.
            _spriteRenderer.color = new Color(_spriteRenderer.color.r, _spriteRenderer.color.g, _spriteRenderer.color.b, alpha);
        }
    }
}
