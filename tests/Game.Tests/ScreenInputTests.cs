/*
 * Drives the game's screen pointer and tooltip code through a booted GameHost. It queues raw
 * device state into the input system, runs frames, and then checks what the primary and secondary
 * responses report. Record subscribes to a response's six events and Queue writes one control
 * value. Queued values only take effect once RunFrames advances a frame, so the input tests
 * alternate the two. The input tests also check how the last device used moves the screen between
 * keyboard-and-mouse and gamepad modes. The tooltip tests build UI objects by hand and check
 * details, bounds, anchors and the rich-text formatting helpers.
 */
using System;
using System.Collections.Generic;
using Fennelia.Client.InputManagement;
using Fennelia.Utilities;
using Host;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.InputManagement.Screen;
using SongsOfConquest.Client.Menu.Tooltip;
using SongsOfConquest.Common.Details;
using SongsOfConquest.Common.Localization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test makes its own GameHost and disposes it when its using block ends. Devices a test
    /// adds are removed before it returns, and tests that move the mouse put it back at the origin.
    /// </summary>
    public class ScreenInputTests : BootTest
    {
        // The kinds of events a response reported, in the order of their first report.
        private static List<string> Record(IScreenInputResponse response)
        {
            var log = new List<string>();
            // Add makes one handler per event kind. The Contains check drops repeats, so a drag or
            // pan reported on many frames appears once, and the lists compare the order in which
            // kinds first appeared. The handlers are never unsubscribed, so a second Record on the
            // same response leaves the first list still collecting.
            Action Add(string name) => () => { if (!log.Contains(name)) log.Add(name); };
            response.OnStart += Add("start");
            response.OnDrag += Add("drag");
            response.OnHold += Add("hold");
            response.OnPan += Add("pan");
            response.OnClick += Add("click");
            response.OnEnd += Add("end");
            return log;
        }

        /// <summary>
        /// Writes one control's new value as a delta state event. The input system applies queued
        /// events on its next update, which here happens inside host.RunFrames, so an assertion
        /// made right after Queue still sees the old state.
        /// </summary>
        private static void Queue<T>(InputControl control, T value) where T : struct =>
            InputSystem.QueueDeltaStateEvent(control, value);

        [Fact]
        public void ScreenInput_MouseButtonsReportPressDragPanHoldClickAndRelease()
        {
            using (var host = new GameHost())
            {
                var screen = host.Resolve<IInputManager>().Screen;
                var mouse = Mouse.current;
                var left = Record(screen.Primary);
                var right = Record(screen.Secondary);
                // The left button goes down at (100,100) and stays still for 25 frames, so a hold
                // is reported before any movement. The 20-pixel move to (120,100) then starts a
                // pan while the hold continues.
                Queue(mouse.position, new Vector2(100, 100));
                Queue(mouse.leftButton, 1f);
                host.RunFrames(25);
                Queue(mouse.position, new Vector2(120, 100));
                host.RunFrames(2);
                Assert.True(screen.Primary.IsHolding && screen.Primary.IsPanning);
                Queue(mouse.leftButton, 0f);
                host.RunFrames(1);
                // Releasing after moving only 20 pixels still gives a click, and the response
                // becomes inactive and stops holding in the same frame as the release.
                Assert.True(screen.Primary.BecameInactiveThisFrame);
                Assert.False(screen.Primary.IsHolding);
                Assert.Equal(new[] { "start", "drag", "hold", "pan", "click", "end" }, left);

                // Moved 180 pixels before the release: no click.
                Queue(mouse.rightButton, 1f);
                // The right press starts at (120,100), where the left gesture left the pointer, so
                // the move to (300,100) covers the distance noted above. Only three frames pass
                // between this press and release, against the 25 before the left hold, and no hold
                // appears in the right log.
                host.RunFrames(1);
                Queue(mouse.position, new Vector2(300, 100));
                host.RunFrames(2);
                Queue(mouse.rightButton, 0f);
                host.RunFrames(1);
                Assert.Equal(new[] { "start", "drag", "pan", "end" }, right);

                // A press outside the game window does not start.
                left = Record(screen.Primary);
                // The new list keeps the earlier left log out of this check. With the pointer at x
                // = -10, the press makes the response active, yet no start is raised.
                Queue(mouse.position, new Vector2(-10, 50));
                host.RunFrames(1);
                Queue(mouse.leftButton, 1f);
                host.RunFrames(1);
                Assert.True(screen.Primary.IsActive);
                Assert.DoesNotContain("start", left);
                // Releases the button and returns the shared Mouse.current to the origin, so the
                // device is left neutral for tests that read it later.
                Queue(mouse.leftButton, 0f);
                Queue(mouse.position, Vector2.zero);
            }
        }

        [Fact]
        public void ScreenInput_InGamepadModeTheScreenFollowsOneFinger()
        {
            using (var host = new GameHost())
            {
                var screen = host.Resolve<IInputManager>().Screen;
                // The gamepad and touchscreen are added for this test only and removed at its end.
                // Pressing buttonSouth on the pad puts input into gamepad mode before the first
                // touch lands at (100,100).
                var pad = InputSystem.AddDevice<Gamepad>();
                var touchscreen = InputSystem.AddDevice<Touchscreen>();
                var first = touchscreen.touches[0];
                var second = touchscreen.touches[1];
                var log = Record(screen.Primary);
                Queue(pad.buttonSouth, 1f);
                Queue(first.position, new Vector2(100, 100));
                Queue(first.press, 1f);
                host.RunFrames(1);
                // A second finger does not take over the gesture.
                Queue(second.position, new Vector2(500, 500));
                Queue(second.press, 1f);
                // The second finger and the first finger's 30-pixel move arrive in the same batch,
                // so pan is reported at once and the 20 frames that follow add the hold. That
                // gives pan before hold in the log, the reverse of the mouse test.
                Queue(first.position, new Vector2(130, 100));
                host.RunFrames(20);
                // Position stays with the first finger at (130,100), not with the second at
                // (500,500).
                Assert.Equal(new Vector2(130, 100), screen.Primary.Position);
                Assert.True(screen.Primary.IsPanning && screen.Primary.IsHolding);
                Queue(first.press, 0f);
                Queue(second.press, 0f);
                host.RunFrames(1);
                Assert.False(screen.Primary.IsActive || screen.Primary.IsHolding);
                // A 30-pixel touch move still ends in a click, like the 20-pixel mouse move.
                Assert.Equal(new[] { "start", "drag", "pan", "hold", "click", "end" }, log);
                // Hover is not supported while the screen follows touches in gamepad mode.
                Assert.False(screen.PlatformSupportHover);

                // Back in keyboard and mouse mode the mouse is read again.
                Queue(Keyboard.current[Key.A], 1f);
                // A single frame with the A key down switches back to keyboard and mouse, after
                // which Position is read from the mouse rather than from the touch.
                host.RunFrames(1);
                Queue(Keyboard.current[Key.A], 0f);
                Assert.Equal(Mouse.current.position.ReadValue(), screen.Primary.Position);
                Assert.True(screen.PlatformSupportHover);
                // Removing the added devices keeps them out of later tests, which use
                // Mouse.current and Keyboard.current directly.
                InputSystem.RemoveDevice(pad);
                InputSystem.RemoveDevice(touchscreen);
            }
        }

        [Fact]
        public void ScreenInput_FindsTheObjectsUnderThePointer()
        {
            using (var host = new GameHost())
            {
                var screen = host.Resolve<IInputManager>().Screen;
                // The GraphicRaycaster on the canvas lets the pointer hit UI graphics such as the
                // images added below.
                var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
                // AddImage adds a 400 by 400 child image on the given layer, offset from the
                // canvas centre by the given anchored position. Layer 5 is Unity's built-in UI
                // layer and 0 is its default layer.
                Image AddImage(string name, int layer, Vector2 at)
                {
                    var image = new GameObject(name, typeof(RectTransform), typeof(Image)) { layer = layer };
                    image.transform.SetParent(canvas.transform, false);
                    ((RectTransform)image.transform).sizeDelta = new Vector2(400, 400);
                    ((RectTransform)image.transform).anchoredPosition = at;
                    return image.GetComponent<Image>();
                }
                // Tooltip and Cover share the centre and the UI layer. Cover is added later, so as
                // the later sibling it draws on top. World sits 600 pixels to the right on the
                // default layer.
                var tooltip = AddImage("Tooltip", 5, Vector2.zero).gameObject.AddComponent<TooltipBehaviour>();
                var cover = AddImage("Cover", 5, Vector2.zero);
                var world = AddImage("World", 0, new Vector2(600, 0));

                // (960,540) lies over both centred images. The 1560 used below is 960 + 600, which
                // lies over World only.
                Queue(Mouse.current.position, new Vector2(960, 540));
                host.RunFrames(1);
                Assert.True(screen.Primary.IsOverUI);
                // GetInstanceBelow skips Cover, which has no ITooltipable, and returns the first
                // hit that has one. GetInstancesBelow lists every hit with the component, topmost
                // first: Cover, then Tooltip.
                Assert.Same(tooltip, screen.Primary.GetInstanceBelow<ITooltipable>());
                Assert.Equal(new[] { cover, tooltip.GetComponent<Image>() }, screen.Primary.GetInstancesBelow<Image>());
                // Only one image carries TooltipBehaviour, so exactly one instance is found.
                Assert.Single(screen.Primary.GetInstancesBelow<TooltipBehaviour>());

                // Only hits on the UI layer count as over the UI.
                Queue(Mouse.current.position, new Vector2(1560, 540));
                host.RunFrames(1);
                Assert.False(screen.Primary.IsOverUI);
                // GetInstanceBelow still finds World even though it does not count as UI, and
                // nothing under the pointer there is tooltipable.
                Assert.Same(world, screen.Primary.GetInstanceBelow<Image>());
                Assert.Null(screen.Primary.GetInstanceBelow<ITooltipable>());
                // Moves the shared mouse back to the origin for later tests.
                Queue(Mouse.current.position, Vector2.zero);
            }
        }

        [Fact]
        public void GamepadHotkeys_ReportTheDebugModifierAndExpandedTooltipsHeldInGamepadMode()
        {
            // The input manager, the hotkeys and the pad are declared outside the using block so
            // the final checks can run after the host has been disposed.
            IInputManager input;
            GamepadGlobalHotkeys hotkeys;
            Gamepad pad;
            using (var host = new GameHost())
            {
                input = host.Resolve<IInputManager>();
                hotkeys = host.Resolve<GamepadGlobalHotkeys>();
                var log = new List<string>();
                // Each change event appends its new value, so the log records both the order and
                // the direction of the changes.
                hotkeys.OnDebugModifierDownChanged += down => log.Add("debug " + down);
                hotkeys.OnExpandedTooltipsActiveChanged += active => log.Add("tooltips " + active);
                pad = InputSystem.AddDevice<Gamepad>();
                // buttonSouth first switches to gamepad mode. A frame later the left stick button
                // and left trigger go down together, which holds the debug modifier, turns on
                // expanded tooltips and makes the input level GamepadDebug.
                Queue(pad.buttonSouth, 1f);
                host.RunFrames(1);
                Queue(pad.leftStickButton, 1f);
                Queue(pad.leftTrigger, 1f);
                host.RunFrames(1);
                Assert.True(hotkeys.ExpandedTooltipsActive);
                Assert.Equal(InputLevel.GamepadDebug, input.CurrentInputLevel);

                // Loading another scene keeps the level. Releasing the stick button is what
                // returns it to Default.
                UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenuScene");
                host.RunFrames(1);
                Assert.Equal(InputLevel.GamepadDebug, input.CurrentInputLevel);
                Queue(pad.leftStickButton, 0f);
                host.RunFrames(1);
                Assert.Equal(InputLevel.Default, input.CurrentInputLevel);

                // Held while the keyboard is in use: nothing is reported.
                Queue(Keyboard.current[Key.A], 1f);
                // Two frames with A held move input to the keyboard while the trigger is still
                // down. The log then ends with two False changes: the debug one from the stick
                // release and the tooltips one from the switch to keyboard.
                host.RunFrames(2);
                Queue(Keyboard.current[Key.A], 0f);
                Assert.False(hotkeys.ExpandedTooltipsActive);
                Assert.Equal(new[] { "debug True", "tooltips True", "debug False", "tooltips False" }, log);

                // Back on the pad with the trigger held, then torn down: a later scene registers it no more.
                Queue(pad.buttonNorth, 1f);
                Queue(pad.leftTrigger, 0f);
                host.RunFrames(1);
                Queue(pad.leftTrigger, 1f);
                host.RunFrames(1);
                Assert.True(input.IsKeyHeld(hotkeys, InputActions.Gamepad.ExpandTooltips));
            }
            // After disposal, a scene is loaded and one frame is driven directly through
            // FrameDriver. The trigger is still down, yet IsKeyHeld reports false for the
            // torn-down hotkeys.
            UnityEngine.SceneManagement.SceneManager.LoadScene("BattleScene");
            FrameDriver.RunFrame();
            Assert.False(input.IsKeyHeld(hotkeys, InputActions.Gamepad.ExpandTooltips));
            InputSystem.RemoveDevice(pad);
        }

        [Fact]
        public void Tooltip_GivesDetailsStatisticsAndAnchors()
        {
            using (var host = new GameHost())
            {
                var localization = host.Resolve<ILocalizationHandler>();
                // This canvas has no raycaster, because the test reads tooltip data and geometry
                // directly instead of through the pointer.
                var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
                var anchor = new GameObject("Anchor", typeof(RectTransform), typeof(StaticTooltipLocation));
                anchor.transform.SetParent(canvas.transform, false);
                var rect = (RectTransform)anchor.transform;
                rect.sizeDelta = new Vector2(200, 100);
                rect.anchoredPosition = new Vector2(50, 20);
                var tooltip = anchor.AddComponent<TooltipBehaviour>();
                // FromJsonOverwrite fills the component's serialized _tooltip field with a header
                // key and a body text, and a frame is run before the values are read back.
                JsonUtility.FromJsonOverwrite("{\"_tooltip\":{\"HeaderKey\":\"Common/Yes\",\"Text\":\"Body\"}}", tooltip);
                host.RunFrames(1);

                var details = (PlainTextDetails)tooltip.GetDetails(Vector2.zero);
                Assert.Equal(("Common/Yes", "Body"), (details.TitleKey, details.Text));
                // The anchor's rect is 200 by 100 and centred at (50,20), so its bounds start half
                // a size away: x = 50 - 100 = -50 and y = 20 - 50 = -30.
                Assert.Equal(new Rect(-50, -30, 200, 100), tooltip.ScreenBounds);
                var other = new PlainTextDetails { Text = "Other" };
                // An override replaces what GetDetails returns, and the same instance comes back.
                tooltip.SetOverrideDetails(other);
                Assert.Equal(other, tooltip.GetDetails(Vector2.zero));

                // When a header key is set it wins: the header localizes Common/Yes to Yes instead
                // of using the Header string, while the body text is returned as given.
                var description = new TooltipDescription("Header", "Text") { HeaderKey = "Common/Yes" };
                Assert.Equal(("Yes", "Text"), (description.GetHeader(localization), description.GetText(localization)));
                // FormatStatisticCompare takes the old value, then the new one. Going from 3 to 5
                // is a rise, shown in green with the old value in grey brackets after it.
                Assert.Equal("<b>Speed: </b><color=#039105FF>5</color><color=#787670> (3)</color>",
                    TooltipDescription.FormatStatisticCompare("Speed", 3, 5));
                // A missing item shows as such.
                Assert.Equal("<b>Units: </b>Archer, <color=#fc0d1b>missing</color>, Knight.",
                    TooltipDescription.FormatArray("Units", new[] { "Archer", null, "Knight" }));

                var place = anchor.GetComponent<StaticTooltipLocation>();
                place.GamepadLocation = rect;
                place.DesiredAnchors = new[] { TooltipAnchor.TopLeft, TooltipAnchor.BottomCenter };
                // The rect spans x from -50 to 150 and y from -30 to 70. That gives TopLeft
                // (-50,70), BottomCenter (50,-30) and the centre (50,20) as Point, and the desired
                // anchors pass through unchanged.
                var location = new TooltipLocation(place.GamepadLocation, place.DesiredAnchors);
                Assert.Equal((new Vector2(-50, 70), new Vector2(50, -30), new Vector2(50, 20)),
                    (location.TopLeft, location.BottomCenter, location.Point));
                Assert.Equal(place.DesiredAnchors, location.Anchors);
                // Built from a single point, the location keeps that point as Point. An array of
                // three corners is rejected with ArgumentException.
                Assert.Equal(new Vector2(7, 8), new TooltipLocation(new Vector2(7, 8)).Point);
                Assert.Throws<ArgumentException>(() => new TooltipLocation(new Vector3[3]));
            }
        }

        [Fact]
        public void Tooltip_ComparisonsColourTheChangeAndAClearedOverrideGivesTheDescriptionBack()
        {
            using (var host = new GameHost())
            {
                // up is the expected text for a rise from 3 to 5, and both the int and the float
                // overloads below produce it.
                const string up = "<color=#039105FF>5</color><color=#787670> (3)</color>";
                // With no new value, or an unchanged one, only the plain value appears. A fall
                // from 5 to 3 is shown in red, with the old 5 in grey brackets.
                Assert.Equal(new[] { "<b>Speed: </b>3", "<b>Speed: </b>3", "<b>Speed: </b><color=#E62E0DFF>3</color><color=#787670> (5)</color>" },
                    new[] { TooltipDescription.FormatStatisticCompare("Speed", 3, null),
                        TooltipDescription.FormatStatisticCompare("Speed", 3, 3), TooltipDescription.FormatStatisticCompare("Speed", 5, 3) });
                // The values-only form drops the bold label, and an equal pair gives just the
                // number with no colour.
                Assert.Equal(new[] { up, up, "5" }, new[] { TooltipDescription.FormatStatisticCompareValues(3, 5),
                    TooltipDescription.FormatStatisticCompareValues(3f, 5f), TooltipDescription.FormatStatisticCompareValues(5, 5) });
                // Ranges: the maximum decides, then the minimum.
                Assert.Equal(new[] { "<color=#039105FF>3-6</color><color=#787670> (2-6)</color>", "<color=#E62E0DFF>4-5</color><color=#787670> (2-6)</color>" },
                    new[] { TooltipDescription.FormatStatisticCompareValues(new MinMax(2, 6), new MinMax(3, 6)),
                        TooltipDescription.FormatStatisticCompareValues(new MinMax(2, 6), new MinMax(4, 5)) });
                // Unlike FormatArray, which ends the list with a full stop, the values-only form
                // leaves a trailing space after the last item. A null item still shows as missing
                // in red.
                Assert.Equal("a, <color=#fc0d1b>missing</color> ", TooltipDescription.FormatArrayValues(new[] { "a", null }));
                // The bullet form puts the label on its own line and each item on a line of its
                // own, starting with an asterisk.
                Assert.Equal("<b>Units: </b>" + Environment.NewLine + "* a" + Environment.NewLine,
                    TooltipDescription.FormatBulletPointArray("Units", new object[] { "a" }));

                // This is a bare GameObject without a RectTransform, and SetTooltip supplies its
                // description in code.
                var tooltip = new GameObject("Tooltip").AddComponent<TooltipBehaviour>();
                tooltip.SetTooltip(new TooltipDescription("Body"));
                tooltip.SetOverrideDetails(new PlainTextDetails { Text = "Other" });
                // Setting the override back to null brings back the description's text.
                tooltip.SetOverrideDetails(null);
                host.RunFrames(1);
                Assert.Equal("Body", ((PlainTextDetails)tooltip.GetDetails(Vector2.zero)).Text);
                // With no RectTransform on this object, ScreenBounds is null.
                Assert.Null(tooltip.ScreenBounds);
            }
        }
    }
}
