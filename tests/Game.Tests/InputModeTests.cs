/*
 * Checks the input manager's lifetime and how it routes input. On start it registers itself as the
 * static Current, listens for unpaired device activity and loads saved overrides, and it undoes
 * the first two on dispose. Each scene turns on its own action maps. The input mode follows the
 * device last used and sets the cursor and tells control-change handlers. The highest registered
 * input level, such as a popup, blocks callbacks below it, and squelching drops bound buttons or
 * UI submits for a tick. Start, Set, Press and Wait load a scene, queue state changes, run frames
 * and wait on an Async. Tests that add pads or register handlers undo this in finally blocks, so a
 * failed assertion still removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennelia.Utilities;
using Host;
using SongsOfConquest.Client;
using SongsOfConquest.Client.InputManagement;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;
using UnityEngine.SceneManagement;
using Xunit;
using Common = InputActions.Common;

namespace Game.Tests
{
    public class InputModeTests : BootTest
    {
        /// <summary>
        /// Records the input mode name at each call. With Once set it unregisters itself from
        /// inside its own callback, which the tests expect to be allowed and to stop any further
        /// calls.
        /// </summary>
        private sealed class Handler : IControlChangeHandler
        {
            public readonly List<string> Calls = new List<string>();
            public bool Once;

            public void OnControlsChanged(IInputManager input)
            {
                Calls.Add(input.CurrentInputMode.ToString());
                if (Once)
                {
                    InputManagerStaticAccessUnsafe.TryUnregisterControlChangeHandler(this);
                }
            }
        }

        /// <summary>
        /// Counts the submit events the EventSystem sends to the selected object; used to check
        /// SquelchUIEventsNextTick.
        /// </summary>
        private sealed class Submit : MonoBehaviour, ISubmitHandler
        {
            public int Count;
            public void OnSubmit(BaseEventData eventData) => Count++;
        }

        private static IInputManager Start(GameHost host, string scene = "AdventureScene")
        {
            // SceneManager.LoadScene takes effect on the next frame, so one frame runs before the
            // manager is used.
            SceneManager.LoadScene(scene);
            host.RunFrames(1);
            return host.Resolve<IInputManager>();
        }

        // Sets the control at the next frame and runs that frame.
        private static void Set<T>(GameHost host, InputControl control, T value, int frames = 1) where T : struct
        {
            // Generic so that both float buttons and Vector2 positions can be queued.
            InputSystem.QueueDeltaStateEvent(control, value);
            host.RunFrames(frames);
        }

        private static void Press(GameHost host, InputControl control)
        {
            // A press followed by a release, one frame each, so the same control can be pressed
            // again as a new press.
            Set(host, control, 1f);
            Set(host, control, 0f);
        }

        private static T Wait<T>(GameHost host, Async<T> task)
        {
            // At most 100 frames, so an Async that never completes cannot keep the loop running.
            for (var i = 0; i < 100 && !task.IsCompleted; i++)
            {
                host.RunFrames(1);
            }
            return task.Result;
        }

        [Fact]
        public void Start_PairsTheDevicesEnablesTheSceneMapsLoadsSavedOverridesAndDisposes()
        {
            // The counter is read before the host starts. Start is expected to add one listener
            // and dispose to remove it again.
            var listeners = InputUser.listenForUnpairedDeviceActivity;
            var calls = new List<string>();
            using (var host = new GameHost())
            {
                var input = host.Resolve<IInputManager>();
                Assert.Same(input, InputManagerStaticAccessUnsafe.Current);
                Assert.Equal(listeners + 1, InputUser.listenForUnpairedDeviceActivity);
                // No overrides have been saved yet in this test, so loading yields false.
                Assert.False(Wait(host, input.LoadOverrides()));
                input.AddInputCallback(Common.EndTurn, () => calls.Add("end"));
                input.AddInputCallback(InputActions.UI.Cancel, () => calls.Add("cancel"));
                // The start scene is none the manager knows: only the UI, Gamepad and Trailer maps are on.
                Press(host, Keyboard.current[Key.Space]);
                Press(host, Keyboard.current[Key.Escape]);
                // Space reached no callback, because the Common map is off in the start scene.
                Assert.Equal(new[] { "cancel" }, calls);

                var rebinding = input.AddOverride(Common.EndTurn);
                Press(host, Keyboard.current[Key.K]);
                Assert.Equal(RebindingResult.Success, rebinding.Result.result);
                Assert.True(Wait(host, input.SaveOverrides()));
            }
            // Disposing the host clears the static Current and gives the listener count back.
            Assert.Null(InputManagerStaticAccessUnsafe.Current);
            Assert.Equal(listeners, InputUser.listenForUnpairedDeviceActivity);

            using (var host = new GameHost())
            {
                // The second host loads AdventureScene. The K override saved above is expected to
                // apply without an explicit LoadOverrides call.
                var input = Start(host);
                calls.Clear();
                input.AddInputCallback(Common.EndTurn, () => calls.Add("end"));
                Press(host, Keyboard.current[Key.Space]);
                Press(host, Keyboard.current[Key.K]);
                // Space no longer ends the turn; only K does.
                Assert.Equal(new[] { "end" }, calls);
                Assert.Equal("K", input.GetMappedButtonName(Common.EndTurn));
            }
        }

        [Fact]
        public void SceneChanges_TurnOnTheActionMapsOfEachScene()
        {
            using (var host = new GameHost())
            {
                var input = Start(host, "BattleScene");
                var calls = new List<string>();
                input.AddInputCallback(Common.EndTurn, () => calls.Add("end"));
                input.AddInputCallback(InputActions.Battle.UseAbility, () => calls.Add("ability"));
                input.AddInputCallback(InputActions.Adventure.NextCommander, () => calls.Add("next"));
                input.AddInputCallback(InputActions.MapEditor.DrawRoadTool, () => calls.Add("road"));
                void PressAll()
                {
                    // Space, Q, N and R are pressed in each scene.
                    foreach (var key in new[] { Key.Space, Key.Q, Key.N, Key.R })
                    {
                        Press(host, Keyboard.current[key]);
                    }
                }

                PressAll();
                SceneManager.LoadScene("MapEditorScene");
                host.RunFrames(1);
                PressAll();
                // Over both rounds only three callbacks fire. BattleScene turns on EndTurn and
                // UseAbility but not NextCommander or DrawRoadTool, and MapEditorScene turns on
                // DrawRoadTool without EndTurn or UseAbility.
                Assert.Equal(new[] { "end", "ability", "road" }, calls);
            }
        }

        [Fact]
        public void InputMode_FollowsTheLastDeviceUsedWithSchemeCursorAndHandlers()
        {
            // The pad is added before the host starts and is removed in the finally block.
            var pad = InputSystem.AddDevice<Gamepad>();
            var handler = new Handler();
            try
            {
                using (var host = new GameHost())
                {
                    var input = Start(host);
                    var events = 0;
                    input.OnControlsChanged += () => events++;
                    var ends = 0;
                    input.AddInputCallback(Common.EndTurn, () => ends++);
                    InputManagerStaticAccessUnsafe.RegisterControlChangeHandler(handler);
                    // A handler already registered is refused: the Try form returns false and the
                    // plain form throws ArgumentException.
                    Assert.False(InputManagerStaticAccessUnsafe.TryRegisterControlChangeHandler(handler));
                    Assert.Throws<ArgumentException>(() => InputManagerStaticAccessUnsafe.RegisterControlChangeHandler(handler));

                    // The first pad press switches to Gamepad mode. That hides and locks the
                    // cursor, and the handler hears "Gamepad".
                    Press(host, pad.buttonSouth);
                    Assert.Equal(InputMode.Gamepad, input.CurrentInputMode);
                    Assert.Equal(GamepadType.XboxOne, input.CurrentGamepadType);
                    Assert.False(Cursor.visible);
                    Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
                    Assert.Equal("Gamepad", handler.Calls[handler.Calls.Count - 1]);
                    // The OnControlsChanged event and the registered handler are expected to be
                    // raised the same number of times.
                    Assert.Equal(events, handler.Calls.Count);
                    // In the Gamepad scheme the pad's Select ends the turn; further down, the first Space only switches back.
                    Press(host, pad.selectButton);
                    // In Gamepad mode the pad's Select runs the EndTurn callback.
                    Assert.Equal(1, ends);

                    // Moving the mouse shows the cursor for two seconds and keeps the mode.
                    Set(host, Mouse.current.position, Mouse.current.position.ReadValue() + Vector2.one);
                    Assert.True(Cursor.visible);
                    Assert.Equal(InputMode.Gamepad, input.CurrentInputMode);
                    // After 121 frames the cursor is hidden again while the mode stays Gamepad.
                    host.RunFrames(121);
                    Assert.False(Cursor.visible);

                    Press(host, Keyboard.current[Key.Space]);
                    // This first Space only switches the mode back; it does not reach the EndTurn
                    // callback.
                    Assert.Equal(1, ends);
                    Assert.Equal(InputMode.KeyboardMouse, input.CurrentInputMode);
                    // Keyboard-and-mouse mode reports no gamepad type and frees and shows the
                    // cursor.
                    Assert.Equal(GamepadType.None, input.CurrentGamepadType);
                    Assert.True(Cursor.visible);
                    Assert.Equal(CursorLockMode.None, Cursor.lockState);
                    Assert.Equal("KeyboardMouse", handler.Calls[handler.Calls.Count - 1]);
                    Press(host, Keyboard.current[Key.Space]);
                    // Now that the mode is already keyboard, the same key ends the turn.
                    Assert.Equal(2, ends);
                    Assert.Equal(events, handler.Calls.Count);
                }
            }
            finally
            {
                // Runs even if an assertion fails, so the handler and pad do not leak into other
                // tests.
                InputManagerStaticAccessUnsafe.TryUnregisterControlChangeHandler(handler);
                InputSystem.RemoveDevice(pad);
            }
        }

        [Fact]
        public void InputMode_AnotherPadTakesItsTypeAndAFocusedTextFieldKeepsTheMode()
        {
            var xbox = InputSystem.AddDevice<Gamepad>();
            // Two pads of different families. The test expects the generic one read as XboxOne and
            // the DualShock4 layout as PlayStation.
            var playStation = (Gamepad)InputSystem.AddDevice("DualShock4GamepadHID");
            Handler once = new Handler { Once = true }, always = new Handler();
            try
            {
                using (var host = new GameHost())
                {
                    var input = Start(host);
                    Press(host, xbox.buttonSouth);
                    Assert.Equal(GamepadType.XboxOne, input.CurrentGamepadType);
                    // Handlers told at once hear the current mode; one that lets itself go while told is heard once.
                    InputManagerStaticAccessUnsafe.RegisterControlChangeHandler(always, invokeIfPossible: true);
                    InputManagerStaticAccessUnsafe.RegisterControlChangeHandler(once);
                    // A null handler is refused with ArgumentNullException.
                    Assert.Throws<ArgumentNullException>(() => InputManagerStaticAccessUnsafe.RegisterControlChangeHandler(null));

                    // Switching from one pad to another keeps Gamepad mode but changes the type,
                    // and this counts as a control change for the handlers.
                    Press(host, playStation.buttonEast);
                    Assert.Equal(InputMode.Gamepad, input.CurrentInputMode);
                    Assert.Equal(GamepadType.PlayStation, input.CurrentGamepadType);
                    // once was registered without invokeIfPossible, so it heard only this change
                    // and then let itself go.
                    Assert.Equal(new[] { "Gamepad" }, once.Calls);
                    // always heard the mode once at registration and once at the pad change.
                    Assert.Equal(new[] { "Gamepad", "Gamepad" }, always.Calls);

                    // While a TMP_InputField is selected, typing is expected to leave the mode on
                    // Gamepad. After the selection is cleared, the same key switches to
                    // KeyboardMouse.
                    var field = new GameObject("Field", typeof(TMP_InputField));
                    EventSystem.current.SetSelectedGameObject(field);
                    host.RunFrames(1);
                    Press(host, Keyboard.current[Key.A]);
                    Assert.Equal(InputMode.Gamepad, input.CurrentInputMode);
                    EventSystem.current.SetSelectedGameObject(null);
                    host.RunFrames(1);
                    Press(host, Keyboard.current[Key.A]);
                    Assert.Equal(InputMode.KeyboardMouse, input.CurrentInputMode);
                }
            }
            finally
            {
                // once unregistered itself during its own call, so only always is removed here.
                InputManagerStaticAccessUnsafe.TryUnregisterControlChangeHandler(always);
                InputSystem.RemoveDevice(xbox);
                InputSystem.RemoveDevice(playStation);
            }
        }

        [Fact]
        public void InputLevels_FollowTheRegistrationsAndAPopupBlocksTheLevelsBelow()
        {
            using (var host = new GameHost())
            {
                var input = Start(host);
                var popups = host.Resolve<ISystemPopups>();
                var calls = new List<string>();
                // A callback added without a level is labelled "default" and is expected to be
                // blocked while a higher level is registered.
                input.AddInputCallback(Common.EndTurn, () => calls.Add("default"));
                input.AddInputCallback(InputLevel.Always, InputActions.UI.Confirm, () => calls.Add("always"));
                object hud = "hud", overlay = "overlay";
                // Registering an object as a poller at AdventureMapHUD raises the current level to
                // that level.
                input.RegisterAsButtonPoller(hud, InputLevel.AdventureMapHUD);
                Assert.Equal(InputLevel.AdventureMapHUD, input.CurrentInputLevel);

                // Asking a question registers the popup service at the Popup level, and it is the
                // only object found at the highest level.
                var question = popups.AskQuestion("Quit?", "Yes", "No");
                Assert.Equal(InputLevel.Popup, input.CurrentInputLevel);
                var found = new List<object>();
                input.FindHighestRegisteredObjects(found);
                Assert.Equal(new object[] { popups }, found);
                // Space is blocked by the popup. Enter completes the question with Success and
                // also reaches the Always-level Confirm callback.
                Press(host, Keyboard.current[Key.Space]);
                Press(host, Keyboard.current[Key.Enter]);
                Assert.True(question.Result.Success);
                Assert.Equal(new[] { "always" }, calls);
                // Unregistered at a level where it is not: the HUD stays.
                input.Unregister(hud, InputLevel.Popup);
                Assert.Equal(InputLevel.AdventureMapHUD, input.CurrentInputLevel);
                // Without a level argument the HUD is removed wherever it was registered. The
                // level falls back to Default, so this Space gives "default".
                input.Unregister(hud);
                Assert.Equal(InputLevel.Default, input.CurrentInputLevel);
                Press(host, Keyboard.current[Key.Space]);

                // Everything registered goes, the callbacks too; the manager's own polls still answer.
                input.RegisterAsButtonPoller(overlay, InputLevel.OperatingSystem);
                Assert.Equal(InputLevel.OperatingSystem, input.CurrentInputLevel);
                // After UnregisterAll, Space gives no "default" and Enter no "always". Only the
                // AnyKeyCallback added afterwards answers, once for each key.
                input.UnregisterAll();
                Assert.Equal(InputLevel.Default, input.CurrentInputLevel);
                input.AddInputCallback(InputLevel.Default, new AnyKeyCallback(() => calls.Add("key")));
                Press(host, Keyboard.current[Key.Space]);
                Press(host, Keyboard.current[Key.Enter]);
                Assert.Equal(new[] { "always", "default", "key", "key" }, calls);
            }
        }

        [Fact]
        public void Squelch_DropsTheBoundButtonsUntilTheNextTickAndTheUIEventsOfOneProcess()
        {
            using (var host = new GameHost())
            {
                var input = Start(host);
                var calls = new List<string>();
                input.AddInputCallback(Common.TogglePauseMenu, () => calls.Add("pause"));
                input.AddInputCallback(InputActions.UI.Cancel, () => calls.Add("cancel"));
                input.AddInputCallback(Common.EndTurn, () => calls.Add("end"));
                input.AddInputCallback(InputActions.Adventure.BuildMenuSelectSizeCategoryLeft, () => calls.Add("left"));
                // TogglePauseMenu is squelched only for the frame in which the queued presses
                // below land.
                input.SquelchBoundButtonUntilEndOfFrame(Common.TogglePauseMenu);
                // SwitchTab (Q/E) is no button: nothing of it is squelched.
                input.SquelchBoundButtonUntilEndOfFrame(InputActions.UI.SwitchTab);
                // All three presses are queued before one frame runs, so they land in the same
                // frame as the squelch; each release then gets its own frame.
                InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.Escape], 1f);
                InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.Space], 1f);
                InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.Q], 1f);
                host.RunFrames(1);
                Set(host, Keyboard.current[Key.Escape], 0f);
                Set(host, Keyboard.current[Key.Space], 0f);
                Set(host, Keyboard.current[Key.Q], 0f);
                // Escape in the squelched frame reached neither the pause nor the cancel callback,
                // while Space and Q did reach theirs.
                Assert.Equal(new[] { "end", "left" }, calls);
                calls.Clear();
                Press(host, Keyboard.current[Key.Escape]);
                // In a later frame Escape reaches both callbacks. The list is sorted because the
                // test does not fix which runs first.
                Assert.Equal(new[] { "cancel", "pause" }, calls.OrderBy(c => c));

                var button = new GameObject("Button").AddComponent<Submit>();
                EventSystem.current.SetSelectedGameObject(button.gameObject);
                // The first Enter's submit is dropped and the button count stays 0; the next Enter
                // reaches the button.
                input.SquelchUIEventsNextTick();
                Press(host, Keyboard.current[Key.Enter]);
                Assert.Equal(0, button.Count);
                Press(host, Keyboard.current[Key.Enter]);
                Assert.Equal(1, button.Count);
            }
        }
    }
}
