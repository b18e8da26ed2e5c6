/*
 * Checks the basic path from a queued key press to a callback. Once AdventureScene is loaded, one
 * Space press ends the turn once, the mode becomes keyboard-and-mouse, and the binding reads back
 * as Space.
 */
using Host;
using SongsOfConquest.Client.InputManagement;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests
{
    public class InputTests : BootTest
    {
        [Fact]
        public void Input_ABoundKeyRunsItsCallbackOnce()
        {
            using (var host = new GameHost())
            {
                var input = host.Resolve<IInputManager>();
                var endTurns = 0;
                input.AddInputCallback(InputActions.Common.EndTurn, () => endTurns++);
                // The adventure scene turns on the Common actions.
                UnityEngine.SceneManagement.SceneManager.LoadScene("AdventureScene");
                host.RunFrames(1);
                InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.Space], 1f);
                // Space is held for two frames, yet the callback runs once: it fires per press,
                // not per frame held.
                host.RunFrames(2);
                InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.Space], 0f);
                host.RunFrames(1);

                Assert.Equal(1, endTurns);
                Assert.Equal(InputMode.KeyboardMouse, input.CurrentInputMode);
                Assert.Equal("Space", input.GetMappedButtonName(InputActions.Common.EndTurn));
            }
        }
    }
}
