/*
 * Checks the text and widget layer in a booted GameHost. It covers rich-text tag expansion in
 * UITextMesh and how that follows font type, input mode, UI size and language, along with
 * clickable links and their tooltips and the typewriter effect. It also covers wrapper widgets
 * that pass values to Unity UI components, and the on-screen log window. Widgets are built as
 * their prefabs would hold them: an inactive object gets its children and serialized fields, by
 * JSON or reflection, and is then activated so that Awake sees them. Input comes as queued Input
 * System events, or as pointer and submit events sent straight to objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using SongsOfConquest;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Common.Details;
using SongsOfConquest.Common.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class UITextTests : BootTest
    {
        /// <summary>A label as its prefab holds it (fields as JSON), under a parent if given.</summary>
        private static UITextMesh Label(string json, Transform parent = null)
        {
            var go = new GameObject("Label", typeof(RectTransform));
            // Filled while inactive, so Awake reads the JSON values.
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            JsonUtility.FromJsonOverwrite(json, go.AddComponent<UITextMesh>());
            go.SetActive(true);
            return go.GetComponent<UITextMesh>();
        }

        private static T Child<T>(Component parent, string name = null) where T : Component
        {
            // The name defaults to the type's name.
            var go = new GameObject(name ?? typeof(T).Name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>An inactive object holding T, so that its parts can be added before it wakes.</summary>
        private static T Prefab<T>() where T : Component
        {
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Down, a frame, up, a frame: one full press over two frames.
        /// </summary>
        private static void Tap(GameHost host, InputControl control)
        {
            InputSystem.QueueDeltaStateEvent(control, 1f);
            host.RunFrames(1);
            InputSystem.QueueDeltaStateEvent(control, 0f);
            host.RunFrames(1);
        }

        /// <summary>
        /// Runs the handler on the target with a fresh pointer event, without raycasting, so no
        /// canvas or screen position is needed.
        /// </summary>
        private static void Send<T>(Component target, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler =>
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), function);

        /// <summary>
        /// Passing null clears the selection, which deselects whatever was selected.
        /// </summary>
        private static void Select(Component target) => EventSystem.current.SetSelectedGameObject(target?.gameObject);

        // ---- Rich text (UITextMesh, UIStringCache, UITextMeshExtensions) ----

        [Fact]
        public void RichText_ExpandsItsTagsInTheFontOfItsType()
        {
            using (var host = new GameHost())
            {
                // The font type goes into the JSON as its int value.
                var text = Label($"{{\"_fontType\":{(int)FontType.TitleLarge}}}");
                text.Text = "<hl>Hero</hl> has <gold> <positive>12</positive>, <quote>Onward</quote> <lmb>";

                // Highlight and sand tags become white colour tags, resource and mouse tags become
                // named sprites, positive becomes green, and quote becomes » « marks.
                Assert.Equal("<color=#FFFFFF>Hero</color> has <sprite name=Icons-Font-ResourceIconGold> <color=#039105>12</color>, »Onward« "
                    + "<sprite name=Icons-Font-PressLeftMouseBtn>", text.Text);
                // TitleLarge is 36 at the default UI size.
                Assert.Equal(36, text.fontSize);
                text.FontColor = FontColor.Red;
                Assert.Equal(Color.red, text.color);

                // A type that the manifest doesn't list takes the medium label's font.
                text.FontType = (FontType)99;
                Assert.Equal(20, text.fontSize);
            }
        }

        [Fact]
        public void RichText_APrefabsOwnTextIsExpandedWhenItWakes()
        {
            using (var host = new GameHost())
            {
                var go = new GameObject("Label", typeof(RectTransform));
                go.SetActive(false);
                // The text that the prefab holds for TextMesh Pro.
                ((TMPro.TMP_Text)go.AddComponent<UITextMesh>()).SetText(new System.Text.StringBuilder("<sand>Ready</sand> <coop>"));
                go.SetActive(true);
                var text = go.GetComponent<UITextMesh>();

                // Waking the object expands the text it already held.
                Assert.Equal("<color=#FFFFFF>Ready</color> <sprite name=Icons-Font-Coop>", text.Text);
            }
        }

        [Fact]
        public void RichText_FollowsTheInputModeTheLargeFontsAndTheLanguage()
        {
            using (var host = new GameHost())
            {
                var text = Label($"{{\"_fontType\":{(int)FontType.LoreSmall}}}");
                // lmb_confirm is a mouse tag and Dpad a gamepad one.
                text.Text = "<lmb_confirm> <Dpad> Go";
                // No gamepad yet: a gamepad control's tag stays as it is.
                Assert.Equal("<sprite name=Icons-Font-PressLeftMouseBtn> <Dpad> Go", text.Text);

                // One tap puts the input in gamepad mode; removing the pad right after leaves that
                // mode, and the text already shown is expanded again with gamepad sprites.
                var pad = InputSystem.AddDevice<Gamepad>();
                Tap(host, pad.buttonSouth);
                InputSystem.RemoveDevice(pad);
                Assert.Equal("<sprite name=Xbox_buttonSouth> <sprite name=Xbox_dpad> Go", text.Text);

                var settings = host.Resolve<IClientSettings>();
                // LargeHUDAndFont gives 20, while LargeHUD alone gives 16.
                settings.UISize = UISize.LargeHUDAndFont;
                Assert.Equal(20, text.fontSize);
                settings.UISize = UISize.LargeHUD;
                Assert.Equal(16, text.fontSize);

                // The manifest sets this font in capitals for French.
                host.Resolve<ILocalizationHandler>().SetCurrentLanguage(host.Resolve<ILanguageManifest>().GetForLanguageCode("fr"));
                // The language change shows after a frame.
                host.RunFrames(1);
                // French uses 18 for this font, 22 with large fonts, and wraps the whole text in
                // uppercase tags.
                Assert.Equal(18, text.fontSize);
                Assert.Equal("<uppercase><sprite name=Xbox_buttonSouth> <sprite name=Xbox_dpad> Go</uppercase>", text.Text);
                settings.UISize = UISize.LargeHUDAndFont;
                Assert.Equal(22, text.fontSize);
            }
        }

        [Fact]
        public void Links_ReportTheClickedLinkAndGiveItsTooltip()
        {
            using (var host = new GameHost())
            {
                // The GraphicRaycaster lets the mouse clicks below hit the label.
                var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
                var text = Label("{}", canvas.transform);
                // 400 wide: 40 characters of 10 each.
                text.SizeDelta = new Vector2(400, 40);
                // The label's own tooltip, given for links that have none.
                text.SetTooltip("Label", "About");
                var clicked = new List<string>();
                text.OnLinkClicked = clicked.Add;
                text.Text = "See ";
                text.AppendTextWithLink("Alpha", "a");
                // AppendGold puts a gold sprite and the amount, with a thousands separator, inside
                // a link with the id gold.
                text.AppendGold(1234, host.Resolve<ILocalizationHandler>());
                Assert.Equal("See <link=\"a\">Alpha</link><link=\"gold\"><sprite name=Icons-Font-ResourceIconGold> <mspace=\"0px\"><b>1,234</b></mspace></link>",
                    text.Text);

                // Characters are 10 wide from the label's left edge at x 760; the first line is at y 540..560.
                foreach (var x in new[] { 805, 905, 1100 })
                {
                    InputSystem.QueueDeltaStateEvent(Mouse.current.position, new Vector2(x, 550));
                    Tap(host, Mouse.current.leftButton);
                }
                // Moves the mouse back to the origin for later tests.
                InputSystem.QueueDeltaStateEvent(Mouse.current.position, Vector2.zero);

                // The click at 1100 hits no link and reports nothing.
                Assert.Equal(new[] { "a", "gold" }, clicked);
                var gold = (PlainTextDetails)text.GetDetails(new Vector2(905, 550));
                // The gold link has a tooltip of its own: a title and the amount coloured as gold.
                Assert.Equal(("Gold", "Gold: " + "1234".ColorGold()), (gold.Title, gold.Text));
                // A link without a tooltip of its own gives the label's.
                Assert.Equal("Label", ((PlainTextDetails)text.GetDetails(new Vector2(805, 550))).Title);
            }
        }

        [Fact]
        public void WriteText_TypesTheTextOutUntilTheTextIsSetAgain()
        {
            using (var host = new GameHost())
            {
                var text = Label("{}");
                // The whole text is set at once and revealed by maxVisibleCharacters, which starts
                // at 0.
                text.WriteText("Hello <b>brave</b> world", 60);
                Assert.Equal("Hello <b>brave</b> world", text.Text);
                Assert.Equal(0, text.maxVisibleCharacters);
                host.RunFrames(10);
                Assert.InRange(text.maxVisibleCharacters, 5, 15);
                host.RunFrames(20);
                // Once done, the limit is raised to 99999 rather than to the text's length.
                Assert.Equal(99999, text.maxVisibleCharacters);

                // Setting Text while a slow write at speed 1 is under way ends it and shows
                // everything.
                text.WriteText("Again", 1);
                host.RunFrames(2);
                text.Text = "Now";
                host.RunFrames(2);
                Assert.Equal(99999, text.maxVisibleCharacters);
            }
        }

        // ---- Widgets ----

        /// <summary>A dropdown as its prefab holds it: its label first, then the dropdown with its caption and list template.</summary>
        private static UIDropdown Dropdown(out Dropdown dropdown)
        {
            var widget = Prefab<UIDropdown>();
            Child<Text>(widget, "Label");
            dropdown = Child<Dropdown>(widget);
            dropdown.captionText = Child<Text>(dropdown, "Caption");
            // SetDropdownOptions sets this template's height.
            dropdown.template = Child<RectTransform>(dropdown, "Template");
            widget.gameObject.SetActive(true);
            return widget;
        }

        /// <summary>A toggle as its prefab holds it: the toggle with its check and highlight, and a container.</summary>
        private static UIToggle Toggle(out Toggle toggle, Selectable gamepadSelectable = null)
        {
            var widget = Prefab<UIToggle>();
            toggle = Child<Toggle>(widget);
            widget.activeImage = Child<Image>(toggle, "Check");
            widget.highlightImage = Child<Image>(toggle, "Highlight");
            widget.toggleContainerImage = Child<Image>(widget, "Container");
            (widget.toggleContainerOnColor, widget.toggleContainerOffColor) = (Color.green, Color.grey);
            // The field is private, so it is set by reflection; the default argument leaves it
            // null.
            typeof(UIToggle).GetField("_gamepadSelectable", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(widget, gamepadSelectable);
            widget.gameObject.SetActive(true);
            return widget;
        }

        [Fact]
        public void Widgets_PassTheirValuesToTheirComponentsAndRaiseTheirChanges()
        {
            using (var host = new GameHost())
            {
                var label = host.Resolve<UITextFactory>().Create();
                label.Text = "Two <hl>words</hl>";
                label.TextColor = Color.green;
                var mesh = label.GetComponent<UITextMesh>();
                // The label passes its text through the mesh's tag expansion and its colour to the
                // mesh.
                Assert.Equal(("Two <color=#FFFFFF>words</color>", Color.green), (mesh.Text, mesh.color));

                var changes = new List<string>();
                var sizes = host.Resolve<UIDropdownFactory>().Create();
                // Setting DropdownValue in code raises OnDropdownValueChanged, logged as size 1.
                sizes.OnDropdownValueChanged = () => changes.Add("size " + sizes.DropdownValue);
                sizes.SetDropdownOptions(new List<UIDropdown.Option> { new UIDropdown.Option("Small"), new UIDropdown.Option("Large") });
                sizes.DropdownValue = 1;
                // The options reach the Unity Dropdown by their text.
                Assert.Equal(new[] { "Small", "Large" }, sizes.GetComponent<Dropdown>().options.Select(o => o.text));

                var fog = (UIToggle)host.Resolve<UIToggleFactory>().Create();
                fog.OnToggleValueChanged = () => changes.Add("fog " + fog.ToggleValue);
                // A click turns fog on and raises its change.
                Send(fog, ExecuteEvents.pointerClickHandler);
                Assert.Equal(new[] { "size 1", "fog True" }, changes);

                // A sprite without its renderer keeps nothing and shows the defaults.
                var sprite = new GameObject("Sprite").AddComponent<UISprite>();
                sprite.SpriteColor = Color.red;
                Assert.Equal(Color.white, sprite.SpriteColor);
            }
        }

        [Fact]
        public void Dropdown_TakesInteractableFirstAndFixesItsListHeight()
        {
            using (var host = new GameHost())
            {
                var sizes = Dropdown(out var dropdown);
                // Interactable, set before any options exist, still reaches the Unity dropdown.
                sizes.Interactable = false;
                Assert.False(dropdown.interactable);

                sizes.SetDropdownOptions(new List<UIDropdown.Option> { new UIDropdown.Option("A"), new UIDropdown.Option("B"), new UIDropdown.Option("C") });
                // With three options, the template is 300 high.
                Assert.Equal(300, dropdown.template.sizeDelta.y);
                // Out of range: the last option.
                sizes.DropdownValue = 7;
                // 7 is clamped to index 2, and the caption shows C.
                Assert.Equal((2, "C"), (sizes.DropdownValue, dropdown.captionText.text));
            }
        }

        [Fact]
        public void Toggle_HighlightsWhenSelectedAndAGamepadSelectableFlipsItOnSubmit()
        {
            using (var host = new GameHost())
            {
                var fog = Toggle(out var toggle);
                var changes = 0;
                fog.OnToggleValueChanged = () => changes++;
                // Selecting the Unity toggle shows the highlight, and deselecting hides it.
                Select(toggle);
                Assert.True(fog.highlightImage.enabled);
                Select(null);
                Assert.False(fog.highlightImage.enabled);

                // Setting ToggleValue raises one change. SetToggleWithoutNotify(false) raises
                // none, but it still hides the check and turns the container grey.
                fog.ToggleValue = true;
                fog.SetToggleWithoutNotify(false);
                Assert.Equal((1, false, Color.grey), (changes, fog.activeImage.enabled, fog.toggleContainerImage.color));
                // While not interactable, a click leaves the value false.
                fog.Interactable = false;
                Send(toggle, ExecuteEvents.pointerClickHandler);
                Assert.False(fog.ToggleValue);

                // Given a gamepad selectable, GetSelectable returns it, and a submit on it flips
                // the value to true.
                var proxy = new GameObject("Proxy", typeof(RectTransform)).AddComponent<Selectable>();
                var padded = Toggle(out _, proxy);
                Assert.Same(proxy, padded.GetSelectable());
                Send(proxy, ExecuteEvents.submitHandler);
                Assert.True(padded.ToggleValue);
            }
        }

        [Fact]
        public void InputField_KeepsItsContentTypeAndReportsTheEndOfAnEdit()
        {
            using (var host = new GameHost())
            {
                var field = Prefab<UIInputField>();
                // The InputField and its text component are added before the wrapper wakes.
                var input = Child<InputField>(field);
                input.textComponent = Child<Text>(input);
                field.gameObject.SetActive(true);
                var ended = new List<string>();
                field.OnInputFieldChanged = f => ended.Add(f.InputFieldValue);

                // With IntegerNumber, the value 12ab3 comes out as 123.
                field.SetContentType(InputFieldContentType.IntegerNumber);
                field.SetLineType(InputFieldLineType.MultiLineNewline);
                field.InputFieldValue = "12ab3";
                // Selecting focuses the field; deselecting ends the edit and reports the value
                // once.
                Select(input);
                Assert.True(field.IsFocused);
                Select(null);
                Assert.Equal(new[] { "123" }, ended);
                Assert.Equal("123", field.Text);

                // A field that is not interactable takes no focus when activated.
                field.Interactable = false;
                field.ActivateInputField();
                Assert.False(field.IsFocused);
                // Without an input field among its children, the first use throws.
                Assert.Throws<NullReferenceException>(() => Prefab<UIInputField>().InputFieldValue = "x");
            }
        }

        [Fact]
        public void ImagesGridAndParticles_PassTheirValuesToTheirComponents()
        {
            using (var host = new GameHost())
            {
                var image = Prefab<UIImage>();
                // A 64x32 sprite, so SetNativeSize sizes the rect to 64x32.
                var sprite = Sprite.Create(new Texture2D(64, 32), new Rect(0, 0, 64, 32), Vector2.zero);
                (image.Sprite, image.FillAmount, image.SpriteColor, image.PreserveAspect) = (sprite, 0.5f, Color.red, true);
                image.SetNativeSize();
                // Read back from the Image, all five values match, though the wrapper was never
                // activated.
                var shown = image.GetImage();
                Assert.Equal((sprite, 0.5f, Color.red, true, new Vector2(64, 32)),
                    (shown.sprite, shown.fillAmount, shown.color, shown.preserveAspect, shown.rectTransform.sizeDelta));

                // With no RawImage child, the texture is not kept and the getter gives null.
                var picture = Prefab<UIRawImage>();
                picture.gameObject.SetActive(true);
                picture.Texture = new Texture2D(2, 2);
                Assert.Null(picture.Texture);
                // A RawImage added later is found on the next set.
                var raw = Child<RawImage>(picture);
                picture.Texture = new Texture2D(4, 4);
                Assert.Equal(4, raw.texture.width);

                var grid = new GameObject("Grid", typeof(RectTransform), typeof(GridLayoutGroup)).AddComponent<UIGridLayout>();
                var group = grid.GetComponent<GridLayoutGroup>();
                // Each call sets its own constraint: a column count, then a row count.
                grid.SetColumnCount(3);
                Assert.Equal((GridLayoutGroup.Constraint.FixedColumnCount, 3), (group.constraint, group.constraintCount));
                grid.SetRowCount(2);
                Assert.Equal((GridLayoutGroup.Constraint.FixedRowCount, 2), (group.constraint, group.constraintCount));

                var emitter = Prefab<UnityParticleEmitter>();
                // Duration reads 5 before the emitter wakes.
                Assert.Equal(5f, emitter.Duration);
                emitter.gameObject.SetActive(true);
                emitter.Play();
                host.RunFrames(30);
                // Still alive 30 frames after Play.
                Assert.True(emitter.IsAlive);
                emitter.Stop();
                // The living particles last their lifetime of 5 seconds.
                host.RunFrames(310);
                Assert.False(emitter.IsAlive);
            }
        }

        // ---- On-screen log (LogBehaviour) ----

        private sealed class VisualLog
        {
            public LogBehaviour Log;
            public RectTransform Buttons, Window, Badge;
            public Text Text, BadgeText;
            public Image Size, Info;
            public LayoutElement Content;
            /// <summary>
            /// A 1x1 sprite given as the minimize icon; the size button shows it once the window is
            /// maximized.
            /// </summary>
            public Sprite Minimize = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

            /// <summary>The log window as its prefab holds it, awake.</summary>
            public VisualLog()
            {
                // Prefab keeps the window inactive, so Awake waits until every field below is set.
                Log = Prefab<LogBehaviour>();
                Buttons = Child<RectTransform>(Log, "Buttons");
                // The template the window copies for each debug button, with a Text child for its
                // label.
                var prefab = Child<Button>(Buttons, "DebugButton");
                Child<Text>(prefab);
                Window = Child<RectTransform>(Log, "Window");
                Badge = Child<RectTransform>(Log, "Badge");
                // Private field names paired with values; the parts the tests read are kept in
                // properties as the same expression runs.
                var fields = new (string, object)[]
                {
                    ("_debugButtonPrefab", prefab), ("_logButton", Child<RectTransform>(Log, "LogButton")), ("_logWindow", Window),
                    ("_logText", Text = Child<Text>(Window)), ("_scrollRect", Child<ScrollRect>(Window)),
                    ("_contentLayoutElement", Content = Child<LayoutElement>(Window)), ("_badge", Badge), ("_badgeText", BadgeText = Child<Text>(Badge)),
                    ("_sizeButton", Size = Child<Image>(Window, "Size")), ("_minimizeSprite", Minimize),
                    ("_categoryGameplay", Child<Image>(Window, "Gameplay")), ("_categoryInfo", Info = Child<Image>(Window, "Info")),
                };
                foreach (var (name, value) in fields)
                {
                    typeof(LogBehaviour).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Log, value);
                }
                Log.gameObject.SetActive(true);
            }

            /// <summary>
            /// One shown entry or stack-trace line per element.
            /// </summary>
            public string[] Lines => Text.text.Split('\n');
        }

        [Fact]
        public void VisualLog_ShowsTheLogsAndTheDebugButtons()
        {
            using (var host = new GameHost())
            {
                var window = new VisualLog();
                // Log is reached through its type, not through the host, so it is cleared first.
                Log.Clear();
                Log.Gameplay("Army moved");
                Debug.LogWarning("Careful");
                // Info is filtered out at first: neither shown nor counted.
                Debug.Log("Loaded");
                // The window updates on the next frame.
                host.RunFrames(1);

                // A warning shows in red with its stack trace.
                Assert.Equal(new[] { "<color=#FFFFFF>Army moved</color>", "<color=#FF0000>Careful" }, window.Lines.Take(2));
                // The third line is the trace, naming this test method.
                Assert.Contains(nameof(VisualLog_ShowsTheLogsAndTheDebugButtons), window.Lines[2]);
                // The badge counts the two entries shown.
                Assert.Equal("2", window.BadgeText.text);

                var spawns = 0;
                var spawn = Log.AddDebugButton("Spawn", () => spawns++);
                // Child 0 is the template and child 1 the window's own button, so the new button
                // is child 2.
                var button = window.Buttons.GetChild(2);
                Assert.Equal("Spawn", button.GetComponentInChildren<Text>().text);
                Send(button, ExecuteEvents.pointerClickHandler);
                Assert.Equal(1, spawns);
                // The first button, which the window adds itself, logs the system information.
                Send(window.Buttons.GetChild(1), ExecuteEvents.pointerClickHandler);
                Assert.Contains("<b>App Info</b>", window.Text.text);

                // Removal shows after a frame; the template and the window's own button remain.
                Log.RemoveDebugButton(spawn);
                host.RunFrames(1);
                Assert.Equal(2, window.Buttons.childCount);
            }
        }

        [Fact]
        public void VisualLog_FiltersMaximizesKeepsTheLast25AndClears()
        {
            using (var host = new GameHost())
            {
                var window = new VisualLog();
                Log.Clear();
                Log.Info("Loaded");
                Log.Gameplay("Army moved");
                // Info is switched on and Gameplay off, then the window is maximized.
                window.Log.ToggleInfoCategory();
                window.Log.ToggleGameplayCategory();
                window.Log.ToggleMaximize();
                Assert.Equal(new[] { "<color=#FFFFFF>Loaded</color>" }, window.Lines);
                // Maximized: the window is 768 high, the content's minimum height is 704, the size
                // button shows the minimize sprite and the Info filter turns white.
                Assert.Equal((768, 704, window.Minimize, Color.white), (window.Window.sizeDelta.y, window.Content.minHeight, window.Size.sprite, window.Info.color));

                for (var i = 0; i < 30; i++)
                {
                    Log.Info("Line " + i);
                }
                host.RunFrames(1);
                Assert.Equal("25", window.BadgeText.text);
                Assert.Equal(25, window.Lines.Length);
                Assert.Equal("<color=#FFFFFF>Line 5</color>", window.Lines[0]);

                // Opening the window hides the badge.
                window.Log.Open();
                host.RunFrames(1);
                Assert.False(window.Badge.gameObject.activeSelf);
                Assert.True(window.Window.gameObject.activeSelf);
                Log.Clear();
                // Clear empties the text at once, without a frame.
                Assert.Equal("", window.Text.text);
            }

            // The filters and the size are kept for the next start.
            using (var host = new GameHost())
            {
                var window = new VisualLog();
                // Still maximized after the new boot.
                Assert.Equal(768, window.Window.sizeDelta.y);
                Log.Info("Loaded");
                // Info is still shown, and the entries cleared in the first run are gone.
                Assert.Equal("<color=#FFFFFF>Loaded</color>", window.Text.text);
            }
        }

        [Fact]
        public void VisualLog_ShowsEntriesFromBeforeItWokeAndRejectsUnknownButtons()
        {
            using (var host = new GameHost())
            {
                // An entry and a button made before any window exists.
                Log.Gameplay("Early");
                var before = Log.AddDebugButton("Before", () => { });
                var window = new VisualLog();

                // The early entry is in the window once it wakes, as its last line.
                Assert.Equal("<color=#FFFFFF>Early</color>", window.Lines[window.Lines.Length - 1]);
                // The early button is not added: only the template and the window's own button are
                // there.
                Assert.Equal(2, window.Buttons.childCount);
                // The window does not know the early button's handle, so removing it throws.
                Assert.Throws<KeyNotFoundException>(() => Log.RemoveDebugButton(before));
            }
        }
    }
}
