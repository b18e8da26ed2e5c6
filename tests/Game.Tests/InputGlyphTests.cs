/*
 * Checks how the input manager names the binding of an action: a key name while no pad is in use,
 * a TextMeshPro sprite tag for the gamepad family last used, or "<NOT BOUND>". An InputIcon is
 * expected to show the matching sprite and to stay hidden until a pad is used. Further tests
 * rebind EndTurn by a key press and find it again in a second GameHost, remove and clear overrides
 * so that saving none deletes the file, and walk the action catalogue. Each test builds its own
 * GameHost, drives input through Tap, and removes any pad it added before the host is disposed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Category = InputActions.Category;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.InputManagement.Icons;
using SongsOfConquest.Client.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests
{
    public class InputGlyphTests : BootTest
    {
        /// <summary>
        /// An identifier the manager does not know; the tests use it to reach the not-bound, error
        /// and false results.
        /// </summary>
        private static readonly ActionReference Nope = new ActionReference("Nope");

        /// <summary>
        /// Presses and releases the control with one frame each. Without the release, a later Tap
        /// of the same control would find it still held and would not be a new press.
        /// </summary>
        private static void Tap(GameHost host, InputControl control)
        {
            // QueueDeltaStateEvent only queues the change. The device sees it when the next
            // frame's input update runs, which is why a RunFrames call follows each event.
            InputSystem.QueueDeltaStateEvent(control, 1f);
            host.RunFrames(1);
            InputSystem.QueueDeltaStateEvent(control, 0f);
            host.RunFrames(1);
        }

        /// <summary>An InputIcon, as its prefab holds it, for the End turn action; returns the image that shows its sprite.</summary>
        private static UIImage Icon(out InputIcon icon)
        {
            var holder = new GameObject("Icon");
            // Unity runs no Awake or OnEnable on a component added to an inactive object, so
            // InputIcon's setup waits until its fields have been filled.
            holder.SetActive(false);
            var image = new GameObject("Image", typeof(UIImage)).GetComponent<UIImage>();
            image.transform.SetParent(holder.transform);
            icon = holder.AddComponent<InputIcon>();
            // Fills the serialized private fields the way the prefab would: _useAction on, and the
            // nested action identifier set to EndTurn.
            JsonUtility.FromJsonOverwrite("{\"_useAction\":true,\"_action\":{\"_action\":{\"_identifier\":\"EndTurn\"}}}", icon);
            // The image field "icon" is non-public, so it is set by reflection.
            typeof(InputIcon).GetField("icon", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(icon, image);
            // Activating now runs InputIcon's enable logic with both the action and the image in
            // place.
            holder.SetActive(true);
            return image;
        }

        [Fact]
        public void ButtonNames_GiveTheKeyOrTheGlyphOfTheGamepadInUse()
        {
            using (var host = new GameHost())
            {
                var input = host.Resolve<IInputManager>();
                // The icon exists before any pad is added. The test expects it inactive here and
                // active once a pad has been used.
                var image = Icon(out _);

                Assert.Equal("Space", input.GetMappedButtonName(InputActions.Common.EndTurn));
                // With the second argument true the name is wrapped in parentheses. Compare
                // "(Shift+3)" here with "Shift+3" in the overrides test.
                Assert.Equal("(Shift+3)", input.GetMappedButtonName(InputActions.Adventure.SplitTroopSize3, true));
                // For a key, AppendMappedButtonName puts the bracketed key after the text. For a
                // pad it puts the sprite tag before the text, as at the second
                // AppendMappedButtonName call below.
                Assert.Equal("End turn (Space)", input.AppendMappedButtonName("End turn", InputActions.Common.EndTurn));
                Assert.Equal("<NOT BOUND>", input.GetMappedButtonName(Nope));
                // With no pad in use there is no metadata for EndTurn and no sprite name for the
                // D-pad.
                Assert.False(input.TryGetBindingMetadata(InputActions.Common.EndTurn, out BindingMetadata _));
                Assert.Null(input.TryGetControlSpriteName(GamepadControl.Dpad));
                Assert.False(image.gameObject.activeSelf);

                // A generic Gamepad layout. After one press the manager reports it as XboxOne, so
                // its glyphs carry the Xbox_ prefix.
                var pad = InputSystem.AddDevice<Gamepad>();
                Tap(host, pad.buttonEast);

                Assert.Equal(GamepadType.XboxOne, input.CurrentGamepadType);
                // The glyph has the form family prefix, underscore, control name, inside a sprite
                // tag; here EndTurn shows Xbox_view.
                Assert.Equal("<sprite name=Xbox_view>", input.GetMappedButtonName(InputActions.Common.EndTurn));
                Assert.Equal("<sprite name=Xbox_rightShoulder> Next", input.AppendMappedButtonName("Next", InputActions.Adventure.NextCommander));
                Assert.Equal("Xbox_dpad", input.TryGetControlSpriteName(GamepadControl.Dpad));
                // Using the pad turned the icon on, and it now shows the EndTurn sprite.
                Assert.True(image.gameObject.activeSelf);
                Assert.Equal("Xbox_view", image.Sprite.name);
                InputSystem.RemoveDevice(pad);
            }
        }

        [Fact]
        public void Glyphs_FollowTheGamepadFamilyAndTheIconShowsACompositesPart()
        {
            using (var host = new GameHost())
            {
                var input = host.Resolve<IInputManager>();
                var image = Icon(out var icon);
                // Index 1 picks the second part of the Zoom composite. The parts come as
                // leftTrigger then rightTrigger, so the icon is expected to show the rightTrigger
                // sprite.
                icon.SetInputAction(InputActions.Camera.Zoom, 1);
                // Each tuple gives the layout to add, the sprite prefix its glyphs use, and the
                // GamepadType it should be reported as.
                foreach (var (layout, family, type) in new[]
                    { ("DualShock4GamepadHID", "PlayStation", GamepadType.PlayStation), ("SwitchProControllerHID", "Switch", GamepadType.SwitchProController) })
                {
                    // AddDevice by layout name returns InputDevice, hence the cast to reach
                    // buttonSouth.
                    var pad = (Gamepad)InputSystem.AddDevice(layout);
                    Tap(host, pad.buttonSouth);

                    Assert.Equal(type, input.CurrentGamepadType);
                    Assert.Equal($"<sprite name={family}_select>", input.GetMappedButtonName(InputActions.Common.EndTurn));
                    // For a composite, the list overload gives one BindingMetadata per part.
                    // ToString renders each as control name followed by the sprite name in
                    // parentheses.
                    Assert.True(input.TryGetBindingMetadata(InputActions.Camera.Zoom, out IReadOnlyList<BindingMetadata> parts));
                    Assert.Equal(new[] { $"leftTrigger ({family}_leftTrigger)", $"rightTrigger ({family}_rightTrigger)" }, parts.Select(p => p.ToString()));
                    Assert.Equal($"{family}_rightTrigger", image.Sprite.name);
                    // A keyboard-only action has no glyph.
                    Assert.Equal("<NOT BOUND>", input.GetMappedButtonName(InputActions.Adventure.SplitTroopSize3));
                    InputSystem.RemoveDevice(pad);
                }

                // Hiding is expected to deactivate the image even while a pad is the current
                // device.
                icon.SetVisible(false);
                Assert.False(image.gameObject.activeSelf);
            }
        }

        [Fact]
        public void Rebinding_AKeyChosenByPressIsSavedAndLoadedAtTheNextStart()
        {
            using (var host = new GameHost())
            {
                var input = host.Resolve<IInputManager>();
                // For an unknown action the returned Async already holds Error; no frame is run
                // before Result is read.
                Assert.Equal(RebindingResult.Error, input.AddOverride(Nope).Result.result);
                ActionReference changed = default;
                input.OnBindingChanged += action => changed = action;

                // The rebinding stays open until a press that it accepts.
                var rebinding = input.AddOverride(InputActions.Common.EndTurn);
                // Only a keyboard key completes it.
                Tap(host, Mouse.current.leftButton);
                // The mouse click was ignored, so the rebinding is still waiting.
                Assert.False(rebinding.IsCompleted);
                Tap(host, Keyboard.current[Key.K]);

                Assert.Equal(RebindingResult.Success, rebinding.Result.result);
                // The OnBindingChanged event reports the action that got the new key.
                Assert.Equal(InputActions.Common.EndTurn, changed);
                Assert.Equal("K", input.GetMappedButtonName(InputActions.Common.EndTurn));
                // Saving is expected to complete without running further frames.
                Assert.True(input.SaveOverrides().IsCompleted);
            }

            // A second host starts on the saved file without calling LoadOverrides, so the
            // override is expected to be loaded at start.
            using (var host = new GameHost())
            {
                var input = host.Resolve<IInputManager>();
                var endTurns = 0;
                input.AddInputCallback(InputActions.Common.EndTurn, () => endTurns++);
                UnityEngine.SceneManagement.SceneManager.LoadScene("AdventureScene");
                host.RunFrames(1);
                Tap(host, Keyboard.current[Key.Space]);
                Tap(host, Keyboard.current[Key.K]);

                // Only K ends the turn: the default Space no longer reaches the callback.
                Assert.Equal(1, endTurns);
                Assert.True(input.TryGetOverride(InputActions.Common.EndTurn, out var binding));
                Assert.Equal(("Space", "K"), (binding.defaultBinding, binding.currentOverride));
            }
        }

        [Fact]
        public void Overrides_RemoveAndClearUndoThemAndSavingNoneDeletesTheFile()
        {
            // The file the overrides are saved to, under the test data path.
            var file = Path.Combine(DataPath, "UnityInputOverrides.json");
            using (var host = new GameHost())
            {
                var input = host.Resolve<IInputManager>();
                input.AddOverride(InputActions.Adventure.SplitTroopSize3);
                // Pressing J rebinds SplitTroopSize3, whose default is Shift+3. The test expects
                // the Shift modifier kept and the result read as "Shift+J".
                Tap(host, Keyboard.current[Key.J]);
                input.AddOverride(InputActions.Common.EndTurn);
                Tap(host, Keyboard.current[Key.K]);
                Assert.Equal("Shift+J", input.GetMappedButtonName(InputActions.Adventure.SplitTroopSize3));

                // Removing an existing override succeeds and restores Space; removing one for an
                // unknown action gives Error.
                Assert.Equal(RebindingResult.Success, input.RemoveOverride(InputActions.Common.EndTurn).Result.result);
                Assert.Equal(RebindingResult.Error, input.RemoveOverride(Nope).Result.result);
                Assert.Equal("Space", input.GetMappedButtonName(InputActions.Common.EndTurn));
                input.SaveOverrides();
                // One override remains, so saving writes the file.
                Assert.True(File.Exists(file));

                input.ClearAllOverrides();
                Assert.Equal("Shift+3", input.GetMappedButtonName(InputActions.Adventure.SplitTroopSize3));
                input.SaveOverrides();
                // With no override left, saving deletes the file rather than writing an empty one.
                Assert.False(File.Exists(file));
            }

            using (var host = new GameHost())
            {
                var input = host.Resolve<IInputManager>();
                // No file exists, so loading returns false and the default binding stays.
                Assert.False(input.LoadOverrides().Result);
                Assert.Equal("Shift+3", input.GetMappedButtonName(InputActions.Adventure.SplitTroopSize3));
            }
        }

        [Fact]
        public void ActionCatalogue_ListsEveryActionOfTheAssetUnderItsMap()
        {
            using (var host = new GameHost())
            {
                var input = host.Resolve<IInputManager>();
                var catalogue = InputActions.Utils.AllInputActionsByCategory;

                // Assert.Equal compares the key sequence in order, so the categories must appear
                // in exactly this order.
                Assert.Equal(new[] { Category.Common, Category.Adventure, Category.Battle, Category.Camera, Category.Gamepad, Category.UI, Category.Trailer, Category.MapEditor }, catalogue.Keys);
                // The per-category lengths add up to the flat list's length, so no action is
                // counted twice or left out.
                Assert.Equal(catalogue.Values.Sum(a => a.Length), InputActions.Utils.AllInputActions.Length);
                foreach (var (category, actions) in catalogue)
                {
                    Assert.All(actions, action =>
                    {
                        // Every catalogued action has an override entry whose category matches the
                        // map it is listed under. The identifier is passed as the failure message.
                        Assert.True(input.TryGetOverride(action, out var binding), action.Identifier);
                        Assert.Equal(category, binding.categoryName);
                    });
                }
                Assert.False(input.TryGetOverride(Nope, out _));
            }
        }
    }
}
