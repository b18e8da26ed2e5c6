/*
 * Presents one IScreenInput that forwards to either the mouse or the touch implementation,
 * depending on the current input mode. Each of the three buttons is wrapped in a DynamicResponse
 * that subscribes to both underlying responses' events at construction and reads its state from
 * whichever one is selected. SetInputMode switches the top-level source and all three wrappers
 * together, so every state read follows the selected device. The object starts in
 * keyboard-and-mouse mode.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

namespace SongsOfConquest.Client.InputManagement.Screen
{
    public class ScreenInputDynamic : IScreenInput
    {
        public bool PlatformSupportHover => _currentInput.PlatformSupportHover;
        /// <summary>
        /// Indices 0, 1 and 2 hold the wrappers for the Primary, Secondary and Tertiary responses,
        /// as wired in the constructor.
        /// </summary>
        public IScreenInputResponse Primary => _responses[0];
        public IScreenInputResponse Secondary => _responses[1];
        public IScreenInputResponse Tertiary => _responses[2];

        private readonly ScreenInputMouse _inputMouse;
        private readonly ScreenInputTouch _inputTouch;
        private readonly DynamicResponse[] _responses;
        private IScreenInput _currentInput;

        /// <summary>
        /// Preserve keeps this constructor through Unity's code stripping even when no direct call
        /// to it remains in code.
        /// </summary>
        [Preserve]
        public ScreenInputDynamic(ScreenInputMouse inputMouse, ScreenInputTouch inputTouch)
        {
            _inputMouse = inputMouse;
            _inputTouch = inputTouch;
            
            _responses = new DynamicResponse[3];
            _responses[0] = new DynamicResponse(_inputMouse.Primary, _inputTouch.Primary);
            _responses[1] = new DynamicResponse(_inputMouse.Secondary, _inputTouch.Secondary);
            _responses[2] = new DynamicResponse(_inputMouse.Tertiary, _inputTouch.Tertiary);
            
            // Each wrapper's _currentResponse is null until this call, so it must run before any
            // property is read.
            SetInputMode(InputMode.KeyboardMouse);
        }

        public void SetInputMode(InputMode inputMode)
        {
            // Any mode other than KeyboardMouse, including unlisted values, selects touch.
            _currentInput = inputMode switch
            {
                InputMode.KeyboardMouse => _inputMouse,
                InputMode.Touch => _inputTouch,
                _ => _inputTouch,
            };

            foreach (var response in _responses)
            {
                response.SetInputMode(inputMode);
            }
        }

        private class DynamicResponse : IScreenInputResponse
        {
            private readonly IScreenInputResponse _mouseResponse;
            private readonly IScreenInputResponse _touchResponse;
            private IScreenInputResponse _currentResponse;

            /// <summary>
            /// Callers subscribe on the wrapper, not the underlying response, so their handlers
            /// stay attached across mode switches.
            /// </summary>
            public Action OnStart { get; set; }
            public Action OnClick { get; set; }
            public Action OnDrag { get; set; }
            public Action OnPan { get; set; }
            public Action OnHold { get; set; }
            public Action OnEnd { get; set; }

            public bool IsActive => _currentResponse.IsActive;
            public bool IsPanning => _currentResponse.IsPanning;
            public bool IsHolding => _currentResponse.IsHolding;
            public Vector2 Position => _currentResponse.Position;
            public Vector2 Delta => _currentResponse.Delta;
            public bool IsOverUI => _currentResponse.IsOverUI;
            public bool IsOverGameWindow => _currentResponse.IsOverGameWindow;
            public bool WasActivatedOverUI => _currentResponse.WasActivatedOverUI;

            public bool BecameActiveThisFrame => _currentResponse.BecameActiveThisFrame;
            public bool BecameInactiveThisFrame => _currentResponse.BecameInactiveThisFrame;

            public T GetInstanceBelow<T>()
            {
                return _currentResponse.GetInstanceBelow<T>();
            }

            public T[] GetInstancesBelow<T>()
            {
                return _currentResponse.GetInstancesBelow<T>();
            }

            public DynamicResponse(IScreenInputResponse mouseResponse, IScreenInputResponse touchResponse)
            {
                _mouseResponse = mouseResponse;
                _touchResponse = touchResponse;
                
                RegisterCallbacks(_mouseResponse);
                RegisterCallbacks(_touchResponse);
            }

            private void RegisterCallbacks(IScreenInputResponse response)
            {
                // Each lambda reads the wrapper's property when it fires, so handlers added or
                // replaced later still run. Events from both mouse and touch are relayed whatever
                // the current mode; only state reads depend on it.
                response.OnStart += () => OnStart?.Invoke();
                response.OnClick += () => OnClick?.Invoke();
                response.OnDrag += () => OnDrag?.Invoke();
                response.OnPan += () => OnPan?.Invoke();
                response.OnHold += () => OnHold?.Invoke();
                response.OnEnd += () => OnEnd?.Invoke();
            }

            public void SetInputMode(InputMode inputMode)
            {
                _currentResponse = inputMode switch
                {
                    InputMode.KeyboardMouse => _mouseResponse,
                    InputMode.Touch => _touchResponse,
                    _ => _touchResponse
                };
            }
        }
    }
}
