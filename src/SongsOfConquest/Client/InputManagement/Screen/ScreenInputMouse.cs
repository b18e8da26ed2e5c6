/*
 * Turns the current mouse into three button responses (left, right, middle), updated once per
 * Tick. Each Tick reads the pointer position, measures the movement since the last tick and
 * raycasts once for UI. It then updates every button's state and fires its start, drag, pan, hold,
 * click and end callbacks. The start position and panning flag are shared across the buttons. The
 * start position is taken when the first button goes down, and panning latches once the pointer
 * moves more than the pan threshold from it, clearing only when all buttons are up.
 */
using System;
using SongsOfConquest.Utilities;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

namespace SongsOfConquest.Client.InputManagement.Screen
{
    public class ScreenInputMouse : IScreenInput, ITickable
    {
        private bool _isActive;
        private Vector2 _position;
        private Vector2 _startPosition;
        private bool _isPanning;
        private ScreenInputResponse[] _inputs = new ScreenInputResponse[3];
        private ScreenRaycaster _screenRaycaster = new ScreenRaycaster();

        public ScreenInputMouse(ICameraLookup cameraLookup)
        {
            for (var i = 0; i < _inputs.Length; i++)
            {
                _inputs[i] = new ScreenInputResponse(cameraLookup);
            }
            
            // Ticking once here seeds _position with the real pointer position, so the first
            // frame's delta is not measured from zero.
            Tick();
        }

        public bool PlatformSupportHover => true;

        public IScreenInputResponse Primary => _inputs[0];
        public IScreenInputResponse Secondary => _inputs[1];
        public IScreenInputResponse Tertiary => _inputs[2];

        public void Tick()
        {
            // With no mouse present, the responses keep whatever state they last had.
            if (Mouse.current == null)
            {
                return;
            }
            
            var position = Mouse.current.position.ReadValue();
            var delta = position - _position;
            
            _position = position;

            var isOverUI = _screenRaycaster.IsOverUI(_position);
            var isAnyActive = false;
            for (var i = 0; i < _inputs.Length; i++)
            {
                UpdateInput(i, delta, _position, isOverUI);

                if (_inputs[i].IsActive)
                {
                    isAnyActive = true;
                }
            }
            
            var becameActive = !_isActive && isAnyActive;
            var becameInactive = _isActive && !isAnyActive;

            _isActive = isAnyActive;

            if (becameActive)
            {
                _startPosition = _position;
            }

            if (becameInactive)
            {
                _isPanning = false;
            }

            if (_isActive)
            {
                // This runs after the buttons were updated, so they first see the new panning
                // state on the next tick.
                if (StartDelta.magnitude > ScreenInputConstants.MIN_DIST_FOR_PAN)
                {
                    _isPanning = true;
                }
            }
        }

        private void UpdateInput(int index, Vector2 delta, Vector2 position, bool isOverUI)
        {
            var input = _inputs[index];

            input.Delta = delta;
            input.Position = position;
            input.IsOverUI = isOverUI;

            var button = index switch
            {
                0 => Mouse.current.leftButton,
                1 => Mouse.current.rightButton,
                2 => Mouse.current.middleButton,
                _ => throw new ArgumentOutOfRangeException(index.ToString(), "Unsupported mouse button index"),
            };
            
            input.IsActive = button.isPressed;
            // Uses the previous tick's _isPanning, so IsPanning and OnPan begin one tick after the
            // threshold is crossed.
            input.IsPanning = input.IsActive && _isPanning;

            // A press outside the screen bounds does not start: there is no OnStart, frame stamp
            // or hold reset, though IsActive still follows the button.
            if (button.wasPressedThisFrame && input.IsOverGameWindow)
            {
                input._becameActiveAtFrame = Time.frameCount;
                input.WasActivatedOverUI = isOverUI;
                input.OnStart.SafeInvoke();
                input._holdTimer = 0;
                input.IsHolding = false;
            }

            if (input.IsActive)
            {
                input.OnDrag.SafeInvoke();

                if (_isPanning)
                {
                    input.OnPan.SafeInvoke();
                }
                
                if (!input.IsHolding)
                {
                    // Hold fires once per press. At 60 fps the timer passes 0.33 after 20 frames
                    // (20 × 0.0167 ≈ 0.333).
                    input._holdTimer += Time.deltaTime;

                    if (input._holdTimer > HOLD_WAIT_TIME)
                    {
                        input.IsHolding = true;
                        input.OnHold.SafeInvoke();
                    }
                }
            }
            
            if (button.wasReleasedThisFrame)
            {
                // Measured from the shared start position. For example, a press at (100,100)
                // released at (130,140) moved 50, which is not under 48, so no click fires.
                if (StartDelta.magnitude < CLICK_MAX_DELTA)
                {
                    input.OnClick.SafeInvoke();
                }
            }
            
            if (button.wasReleasedThisFrame)
            {
                // Release stamps the frame and fires OnEnd even when the press was ignored as
                // off-window.
                input._becameInactiveAtFrame = Time.frameCount;
                input.IsHolding = false;
                input.OnEnd.SafeInvoke();
            }
        }

        private Vector2 StartDelta => _position - _startPosition;

        /// <summary>
        /// Seconds of continuous press before a press counts as a hold.
        /// </summary>
        const float HOLD_WAIT_TIME = 0.33f;
        const float CLICK_MAX_DELTA = 48f;
    }
}
