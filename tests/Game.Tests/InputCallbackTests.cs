/*
 * Drives the input manager through the Input System by queuing keyboard and mouse state events and
 * running host frames. Each test then checks which registered callbacks ran, in what order, and
 * what polls answer. Callbacks sit at input levels: a higher level takes a press from the levels
 * below, and Always runs beside them. An OperatingSystem poller or a focused text field holds
 * input back. The results show Space raising EndTurn, Equals Zoom, E SwitchTab, H ToggleHUD, and
 * Escape both Cancel and TogglePauseMenu.
 */
using System;
using System.Collections.Generic;
using Host;
using SongsOfConquest.Client.InputManagement;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;
using Common = InputActions.Common;

namespace Game.Tests
{
    public class InputCallbackTests : BootTest
    {
        /// <summary>
        /// LoadScene finishes on the next frame, so one frame runs before the manager is resolved.
        /// </summary>
        private static IInputManager Start(GameHost host)
        {
            SceneManager.LoadScene("AdventureScene");
            host.RunFrames(1);
            return host.Resolve<IInputManager>();
        }

        // Sets the control at the next frame and runs that frame.
        private static void Set(GameHost host, InputControl control, float value, int frames = 1)
        {
            InputSystem.QueueDeltaStateEvent(control, value);
            // The queued event changes the control once; extra frames keep that value like a held
            // key, so frames 2 holds Space for two frames.
            host.RunFrames(frames);
        }

        /// <summary>
        /// Queues every release before a single frame, so the keys go up together and none is left
        /// down.
        /// </summary>
        private static void Release(GameHost host, params Key[] keys)
        {
            foreach (var key in keys)
            {
                InputSystem.QueueDeltaStateEvent(Keyboard.current[key], 0f);
            }
            host.RunFrames(1);
        }

        /// <summary>
        /// Space at Default and Popup runs only the Popup callback, plus the Always up-callback on
        /// release. The recorded list pins order and counts, including the zero-valued axis calls
        /// as keys come up.
        /// </summary>
        [Fact]
        public void ActionCallbacks_RunAtTheHighestLevelAndAlways()
        {
            using (var host = new GameHost())
            {
                var input = Start(host);
                var keyboard = Keyboard.current;
                var calls = new List<string>();
                input.AddInputCallback(Common.EndTurn, () => calls.Add("default"));
                input.AddInputCallback(InputLevel.Popup, Common.EndTurn, () => calls.Add("popup"));
                input.AddInputCallback(InputLevel.Popup,
                    new AxisCallback(InputActions.Camera.Zoom, v => calls.Add("zoom " + v)),
                    new Axis2Callback(InputActions.UI.SwitchTab, InputActions.Camera.Zoom, v => calls.Add("tab/zoom " + v)));
                input.AddInputCallback(InputLevel.Always, new BasicCallback(Common.EndTurn, () => calls.Add("always up"), InputPhase.Up));

                Set(host, keyboard[Key.Space], 1f, 2);
                Set(host, keyboard[Key.Space], 0f);
                Set(host, keyboard[Key.E], 1f);
                Set(host, keyboard[Key.Equals], 1f);
                Set(host, keyboard[Key.Equals], 0f);
                Set(host, keyboard[Key.E], 0f);

                Assert.Equal(new[]
                {
                    "popup", "always up",
                    "tab/zoom (1.00, 0.00)", "tab/zoom (1.00, 0.00)",
                    "zoom 1", "tab/zoom (1.00, 1.00)", "zoom 1", "tab/zoom (1.00, 1.00)",
                    "zoom 0", "tab/zoom (1.00, 0.00)", "tab/zoom (0.00, 0.00)"
                }, calls);
                // With the popup level emptied, the default level takes the key again.
                Action popup = () => calls.Add("popup");
                // Unregister is keyed by target and level. This new lambda captures the same local
                // as those above and so shares their Target. Its Popup registrations go, while the
                // Default and Always ones stay.
                input.Unregister(popup.Target, InputLevel.Popup);
                calls.Clear();
                Set(host, keyboard[Key.Space], 1f);
                Set(host, keyboard[Key.Space], 0f);
                Assert.Equal(new[] { "default", "always up" }, calls);
                // A null action is rejected at registration.
                Assert.Throws<ArgumentNullException>(() => input.AddInputCallback(Common.EndTurn, null));
            }
        }

        /// <summary>
        /// Any-key and any-click fire once per press, and the stick fires on each frame the key is
        /// held: three frames of D give three calls. Click-axis and click-stick step at once,
        /// repeat while held, and report zero on release.
        /// </summary>
        [Fact]
        public void FrameCallbacks_FireFromTheDevicesWithTheirRepeats()
        {
            using (var host = new GameHost())
            {
                var input = Start(host);
                var keyboard = Keyboard.current;
                var calls = new List<string>();
                input.AddInputCallback(InputLevel.Default,
                    new AnyKeyCallback(() => calls.Add("key")),
                    new AnyMouseClickCallback(() => calls.Add("click")),
                    new StickCallback(InputActions.Camera.MoveCamera, v => { if (v != Vector2.zero) calls.Add("stick " + v); }),
                    new ClickAxisCallback(InputActions.UI.SwitchTab, d => calls.Add("tab " + d)),
                    new ClickStickCallback(InputActions.UI.Navigate, v => calls.Add("nav " + v)));

                Set(host, keyboard[Key.D], 1f, 3);
                Set(host, keyboard[Key.D], 0f);
                Set(host, Mouse.current.leftButton, 1f, 2);
                Set(host, Mouse.current.leftButton, 0f);
                Assert.Equal(new[] { "key", "stick (1.00, 0.00)", "stick (1.00, 0.00)", "stick (1.00, 0.00)", "click" }, calls);

                // Held for 0.8 s: a step at once, repeats at 0.5 s and 0.7 s, and zero on release.
                calls.Clear();
                Set(host, keyboard[Key.E], 1f, 48);
                Set(host, keyboard[Key.E], 0f);
                Set(host, keyboard[Key.RightArrow], 1f, 48);
                Set(host, keyboard[Key.RightArrow], 0f);
                Assert.Equal(new[] { "key", "tab 1", "tab 1", "tab 1", "tab 0", "key", "nav (1, 0)", "nav (1, 0)", "nav (1, 0)", "nav (0, 0)" }, calls);
                // The Vertical factory also rejects a null action.
                Assert.Throws<ArgumentNullException>(() => ClickAxisCallback.Vertical(InputActions.UI.Navigate, null));
            }
        }

        /// <summary>
        /// Polls answer only for the poller at the highest registered level; "hud" sits below
        /// "popup" and sees nothing. Down and up last one frame, while held lasts the whole press.
        /// </summary>
        [Fact]
        public void Polling_AnswersForAPollerAtTheCurrentLevel()
        {
            using (var host = new GameHost())
            {
                var input = Start(host);
                var keyboard = Keyboard.current;
                // Any object can be a poller; these are strings.
                object poller = "popup", below = "hud";
                input.RegisterAsButtonPoller(poller, InputLevel.Popup);
                input.RegisterAsButtonPoller(below, InputLevel.AdventureMapHUD);

                // No press id while the key is up.
                Assert.Null(input.GetKeyPressId(Common.EndTurn));
                Set(host, keyboard[Key.Space], 1f);
                Assert.True(input.IsKeyDown(poller, Common.EndTurn) && input.IsKeyDown(poller, Key.Space));
                Assert.True(input.IsKeyHeld(poller, Common.EndTurn) && input.IsKeyHeld(poller, Key.Space));
                Assert.False(input.IsKeyDown(below, Common.EndTurn) || input.IsKeyHeld(below, Key.Space));
                var pressId = input.GetKeyPressId(Common.EndTurn);
                host.RunFrames(1);
                Assert.False(input.IsKeyDown(poller, Common.EndTurn) || input.IsKeyDown(poller, Key.Space));
                Set(host, keyboard[Key.Space], 0f);
                Assert.True(input.IsKeyUp(poller, Common.EndTurn) && input.IsKeyUp(poller, Key.Space));
                Assert.False(input.IsKeyHeld(poller, Common.EndTurn));
                Assert.Null(input.GetKeyPressId(Common.EndTurn));
                Set(host, keyboard[Key.Space], 1f);
                // The next press of the same action gets the id after the last one.
                Assert.Equal(pressId + 1, input.GetKeyPressId(Common.EndTurn));

                Set(host, keyboard[Key.Equals], 1f);
                Set(host, keyboard[Key.W], 1f);
                Set(host, keyboard[Key.LeftShift], 1f);
                Set(host, Mouse.current.rightButton, 1f);
                // Equals gives Zoom 1 and W gives MoveCamera up; Shift is reported through the
                // modifier checks.
                Assert.Equal(1f, input.GetAxis(poller, InputActions.Camera.Zoom));
                Assert.Equal(Vector2.up, input.GetStick(poller, InputActions.Camera.MoveCamera));
                Assert.Equal(Vector2.zero, input.GetStick(below, InputActions.Camera.MoveCamera));
                Assert.True(input.IsMouseButtonDown(poller, MouseButton.Right) && input.IsMouseButtonHeld(poller, MouseButton.Right));
                Assert.False(input.IsMouseButtonHeld(poller, MouseButton.Left) || input.IsMouseButtonDown(below, MouseButton.Right));
                Assert.True(input.IsShiftHeld());
                Assert.False(input.IsCtrlHeld() || input.IsAltHeld() || input.IsOSFunctionHeld());
                // 3 lies outside the accepted mouse buttons and throws.
                Assert.Throws<ArgumentOutOfRangeException>(() => input.IsMouseButtonHeld(poller, (MouseButton)3));

                // A focused text field takes the keys: every poll answers no.
                var field = new GameObject("Field", typeof(TMP_InputField));
                EventSystem.current.SetSelectedGameObject(field);
                host.RunFrames(1);
                Assert.False(input.IsKeyHeld(poller, Key.Space) || input.IsKeyHeld(poller, Common.EndTurn));
                Assert.Equal(0f, input.GetAxis(poller, InputActions.Camera.Zoom));
                Assert.False(input.IsMouseButtonHeld(poller, MouseButton.Right));
                Set(host, Mouse.current.rightButton, 0f);
                // A release while the field holds focus is not reported either.
                Assert.False(input.IsMouseButtonUp(poller, MouseButton.Right));
                Release(host, Key.Space, Key.Equals, Key.W, Key.LeftShift);
            }
        }

        /// <summary>
        /// A callback may unregister itself while running. That press is then spent, so the next
        /// level's callback waits for the next press.
        /// </summary>
        [Fact]
        public void CallbacksThatUnregisterThemselves_TakeTheWholePressAndLeaveTheOthers()
        {
            using (var host = new GameHost())
            {
                var input = Start(host);
                var calls = new List<string>();
                var always = new List<float>();
                // Declared first so each lambda can name itself in its Unregister call.
                Action close = null, once = null;
                close = () => { calls.Add("close"); input.Unregister(close.Target, InputLevel.Popup); };
                once = () => { calls.Add("once"); input.Unregister(once.Target, InputLevel.Always); };
                input.AddInputCallback(Common.TogglePauseMenu, () => calls.Add("pause"));
                input.AddInputCallback(InputLevel.Popup, InputActions.UI.Cancel, close);
                input.AddInputCallback(InputLevel.Always, Common.EndTurn, once);
                // always.Add has the list as its Target, not the lambdas' shared one, so once
                // unregistering at Always leaves this axis callback in place.
                input.AddInputCallback(InputLevel.Always, new AxisCallback(Common.EndTurn, always.Add));

                // One Escape closes the popup; the pause menu waits for the next press.
                for (var i = 0; i < 2; i++)
                {
                    Set(host, Keyboard.current[Key.Escape], 1f);
                    Set(host, Keyboard.current[Key.Escape], 0f);
                }
                Set(host, Keyboard.current[Key.Space], 1f);
                Set(host, Keyboard.current[Key.Space], 0f);

                Assert.Equal(new[] { "close", "pause", "once" }, calls);
                // The axis values show it went on running after once removed itself.
                Assert.Equal(new[] { 1f, 1f, 0f }, always);
            }
        }

        /// <summary>
        /// The overlay poller at OperatingSystem silences every level, Always included.
        /// </summary>
        [Fact]
        public void Blockers_OperatingSystemLevelSquelchAndTextFocusHoldCallbacksBack()
        {
            using (var host = new GameHost())
            {
                var input = Start(host);
                var calls = new List<string>();
                input.AddInputCallback(InputLevel.Always, new AnyKeyCallback(() => calls.Add("always any")),
                    new BasicCallback(Common.EndTurn, () => calls.Add("always")));
                // The down callback squelches ToggleHUD for the rest of the frame; with a
                // one-frame press, "held" never appears.
                input.AddInputCallback(InputLevel.Default,
                    new BasicCallback(Common.ToggleHUD, () => { calls.Add("down"); input.SquelchBoundButtonUntilEndOfFrame(Common.ToggleHUD); }),
                    new BasicCallback(Common.ToggleHUD, () => calls.Add("held"), InputPhase.Held),
                    new BasicCallback(Common.ToggleHUD, () => calls.Add("up"), InputPhase.Up));
                // A platform overlay (the operating-system level) holds back even the Always callbacks.
                var overlay = new object();
                input.RegisterAsButtonPoller(overlay, InputLevel.OperatingSystem);
                Set(host, Keyboard.current[Key.Space], 1f);
                Set(host, Keyboard.current[Key.Space], 0f);
                Assert.Empty(calls);

                // With the overlay dropped, H reaches the callbacks again.
                input.Unregister(overlay);
                Set(host, Keyboard.current[Key.H], 1f);
                Set(host, Keyboard.current[Key.H], 0f);
                // Within the press frame, the Default down callback comes before the Always
                // any-key one.
                Assert.Equal(new[] { "down", "always any", "up" }, calls);

                calls.Clear();
                // A focused text field stops even the Always any-key callback; once focus clears,
                // G reaches only that callback.
                EventSystem.current.SetSelectedGameObject(new GameObject("Field", typeof(TMP_InputField)));
                Set(host, Keyboard.current[Key.G], 1f);
                Set(host, Keyboard.current[Key.G], 0f);
                EventSystem.current.SetSelectedGameObject(null);
                Set(host, Keyboard.current[Key.G], 1f);
                Set(host, Keyboard.current[Key.G], 0f);
                Assert.Equal(new[] { "always any" }, calls);
            }
        }

        /// <summary>
        /// Press ids count presses of an action. The first is 1, each new press adds one, and the
        /// eleventh wraps back to 1.
        /// </summary>
        [Fact]
        public void PressIds_StartAtOneWhenHeldAndWrapAfterTen()
        {
            using (var host = new GameHost())
            {
                var input = Start(host);
                Set(host, Keyboard.current[Key.H], 1f);
                var ids = new List<int?> { input.GetKeyPressId(Common.ToggleHUD) };
                for (var i = 0; i < 10; i++)
                {
                    Set(host, Keyboard.current[Key.H], 0f);
                    Set(host, Keyboard.current[Key.H], 1f);
                    ids.Add(input.GetKeyPressId(Common.ToggleHUD));
                }
                Set(host, Keyboard.current[Key.H], 0f);

                Assert.Equal(new int?[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 1 }, ids);
            }
        }
    }
}
