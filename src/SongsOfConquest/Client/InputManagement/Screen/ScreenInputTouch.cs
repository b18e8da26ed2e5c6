/*
 * Feeds single-finger touch into the primary response using Unity's enhanced touch API; the
 * secondary and tertiary responses are created but not updated here. Initialize and Dispose switch
 * enhanced touch support on and off, which Touch.activeTouches relies on. Each Tick picks the
 * tracked finger, or the first valid touch when none is tracked. It fires start or end on
 * transitions, then runs drag, pan and hold updates while the finger is down.
 */
using System;
using SongsOfConquest.Utilities;
using UnityEngine;
using UnityEngine.InputSystem.EnhancedTouch;
using Zenject;
using Touch = UnityEngine.InputSystem.EnhancedTouch.Touch;
using TouchPhase = UnityEngine.InputSystem.TouchPhase;

namespace SongsOfConquest.Client.InputManagement.Screen
{
    public class ScreenInputTouch : IScreenInput, IInitializable, ITickable, IDisposable
    {
        private readonly ScreenInputResponse[] _inputs = new ScreenInputResponse[3];
        private readonly ScreenRaycaster _screenRaycaster = new ScreenRaycaster();

        public bool PlatformSupportHover => false;

        public IScreenInputResponse Primary => _inputs[0];
        public IScreenInputResponse Secondary => _inputs[1];
        public IScreenInputResponse Tertiary => _inputs[2];
        
        [Inject]
        public ScreenInputTouch(ICameraLookup cameraLookup)
        {
            for (var i = 0; i < _inputs.Length; i++)
            {
                _inputs[i] = new ScreenInputResponse(cameraLookup);
            }
        }

        public void Initialize()
        {
            EnhancedTouchSupport.Enable();
        }

        public void Dispose()
        {
            EnhancedTouchSupport.Disable();
        }

        public void Tick()
        {
            var input = _inputs[0];
            
            Touch? touch = null;
            foreach (var current in Touch.activeTouches)
            {
                if (!current.valid)
                {
                    continue;
                }

                if (current.phase == TouchPhase.None)
                {
                    continue;
                }
                
                // Once a finger is tracked, other fingers are skipped, so a second finger cannot
                // take over until the first one ends.
                if (input._touchId != -1 && input._touchId != current.touchId)
                {
                    continue;
                }
                
                touch = current;
                break;
            }

            // A touch in its ended phase counts as no touch, so the release frame runs CallOnEnd
            // with Position still holding the last value from before the end.
            var hasTouch = touch.HasValue && !touch.Value.ended;
            var becameActive = hasTouch && !input.IsActive;
            var becameInactive = !hasTouch && input.IsActive;
            
            if (hasTouch)
            {
                input.Position = touch.Value.screenPosition;
                input.Delta = touch.Value.delta;
                input.IsOverUI = _screenRaycaster.IsOverUI(input.Position);
            }

            void CallOnStart()
            {
                input.IsActive = true;
                input._touchId = touch.Value.touchId;
                // Delta is zeroed so the start frame reports no movement.
                input.Delta = default;
                input.WasActivatedOverUI = input.IsOverUI;
                input._touchStartPosition = input.Position;
                input.OnStart?.Invoke();
            }

            void CallOnEnd()
            {
                var startDelta = input._touchStartPosition - input.Position;
                // Compares squared lengths to avoid a square root. For example, a start at
                // (200,300) and an end at (230,330) give 900+900=1800, which is under 48²=2304, so
                // it is a click.
                var reallyClicked = startDelta.sqrMagnitude < CLICK_MAX_DELTA * CLICK_MAX_DELTA;
                if (reallyClicked)
                {
                    input.OnClick?.Invoke();
                }

                input.IsActive = false;
                input.IsPanning = false;
                input.IsHolding = false;
                input.IsOverUI = false;

                // Clearing the id lets the next Tick pick up any valid finger.
                input._touchId = -1;
                input._holdTimer = 0;
                input._becameInactiveAtFrame = Time.frameCount;
                input.OnEnd?.Invoke();
            }
            
            if (becameActive)
            {
                input._becameActiveAtFrame = Time.frameCount;
                CallOnStart();
            }
            else if (becameInactive)
            {
                CallOnEnd();
            }

            // Drag, pan and hold also run on the start frame, right after OnStart.
            if (hasTouch)
            {
                input.OnDrag?.Invoke();

                if (!input.IsPanning)
                {
                    // Pan is measured from the touch's own start position and latches. Once the
                    // finger is more than 5 pixels away (squared 25), it stays true until the
                    // touch ends.
                    var delta = touch.Value.startScreenPosition - touch.Value.screenPosition;
                    input.IsPanning = (delta.sqrMagnitude > PAN_MAX_DELTA * PAN_MAX_DELTA);
                }

                if (input.IsPanning)
                {
                    input.OnPan?.Invoke();
                }
                
                if (!input.IsHolding)
                {
                    input._holdTimer += Time.deltaTime;

                    if (input._holdTimer > HOLD_WAIT_TIME)
                    {
                        input.IsHolding = true;
                    }
                }
                
                // Unlike the mouse input, OnHold fires on every tick once holding has begun, not
                // just once.
                if (input.IsHolding)
                {
                    input.OnHold?.Invoke();
                }
            }
        }

        /// <summary>
        /// Seconds before a touch counts as a hold, then the click and pan distances in pixels.
        /// </summary>
        const float HOLD_WAIT_TIME = 0.33f;
        const float CLICK_MAX_DELTA = 48f;
        const float PAN_MAX_DELTA = 5f;
    }
}
