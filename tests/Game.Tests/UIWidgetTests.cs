/*
 * Tests that start a GameHost, build UI widgets in code as hand-made prefabs, and drive them with
 * queued keyboard and gamepad input and direct pointer events, then check the values, callbacks,
 * layout and input levels that result. Node builds the object trees and Set fills serialized
 * fields, as the engine would when loading a prefab. Spawn then instantiates through the host's
 * Zenject container so the widgets get their dependencies injected. Each test owns its host in a
 * using block, and tests that add a gamepad remove it in finally so the device does not outlive
 * the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bitwave.Platform;
using Host;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Common.Details;
using SongsOfConquest.Common.Localization;
using SongsOfConquest.SocialPlatforms;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests
{
    public class UIWidgetTests : BootTest
    {
        // A UI object under the parent; a root is made inactive so that it can serve as a prefab.
        private static GameObject Node(string name, Component parent, params Type[] types)
        {
            // Every node carries a RectTransform, so later casts to RectTransform for sizeDelta
            // and anchoredPosition always succeed.
            var node = new GameObject(name, typeof(RectTransform));
            if (parent == null)
            {
                // An inactive root keeps the components added below from starting; Unity delays
                // Awake and OnEnable until the object becomes active, which lets Set wire fields
                // first.
                node.SetActive(false);
            }
            // Passing false keeps the local layout values instead of adjusting them to preserve
            // the world position; a null parent leaves the node at the scene root.
            node.transform.SetParent(parent?.transform, false);
            foreach (var type in types)
            {
                // Components are added in the order listed in types.
                node.AddComponent(type);
            }
            return node;
        }

        // Sets a serialized field, as the engine would from the prefab.
        private static void Set(object target, string name, object value)
        {
            // Private fields declared on a base class are not returned by GetField on a derived
            // type, so the loop climbs the hierarchy until a type declares the name.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                {
                    // The most derived declaration wins if two types in the chain use the same
                    // field name.
                    field.SetValue(target, value);
                    return;
                }
            }
            // A renamed or missing field fails the test here instead of leaving the widget
            // silently unwired.
            throw new MissingFieldException(target.GetType().Name, name);
        }

        private static T Spawn<T>(GameHost host, GameObject prefab) where T : Component
        {
            // The clone keeps the prefab's inactive state, so its components start only on the
            // next line, after the container has injected them.
            var made = host.Container.InstantiatePrefab(prefab);
            made.SetActive(true);
            return made.GetComponent<T>();
        }

        private static void Press(GameHost host, InputControl control)
        {
            // The control is set fully pressed and a frame runs, then released with another frame,
            // so the input system sees a press in one frame and a release in the next.
            InputSystem.QueueDeltaStateEvent(control, 1f);
            host.RunFrames(1);
            InputSystem.QueueDeltaStateEvent(control, 0f);
            host.RunFrames(1);
        }

        /// <summary>
        /// The click goes straight to the target's click handlers, without raycasting, so no camera
        /// or graphic hit testing is needed.
        /// </summary>
        private static void Click(Component target) =>
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

        private static GameObject SearchField(Component parent)
        {
            var search = Node("Search", parent, typeof(TMP_InputField), typeof(UITextMeshInputField), typeof(DropDownSearchReporter));
            // The search reporter reads the UITextMeshInputField on its own object; the dropdown
            // test later finds this field and types into it.
            Set(search.GetComponent<DropDownSearchReporter>(), "_inputField", search.GetComponent<UITextMeshInputField>());
            return search;
        }

        private static GameObject DropdownPrefab()
        {
            // The tree follows the usual dropdown layout: a TMP_Dropdown with a caption and an
            // inactive Template that holds a ScrollRect, a search field, and a Content with one
            // Toggle item to be cloned for each option.
            var root = Node("Dropdown", null, typeof(UITextMeshDropdown));
            Node("Label", root.transform, typeof(UITextMesh));
            var dropdown = Node("TMP", root.transform, typeof(TMP_Dropdown));
            var caption = Node("Caption", dropdown.transform, typeof(UITextMesh));
            var template = Node("Template", dropdown.transform, typeof(ScrollRect));
            // The template stays inactive; only the list built from it when the dropdown opens is
            // visible.
            template.SetActive(false);
            SearchField(template.transform);
            var content = Node("Content", template.transform);
            ((RectTransform)content.transform).sizeDelta = new Vector2(200, 120);
            var item = Node("Item", content.transform, typeof(Toggle), typeof(DropDownItemReporter));
            ((RectTransform)item.transform).sizeDelta = new Vector2(200, 40);
            var label = Node("ItemLabel", item.transform, typeof(UITextMesh), typeof(UITransform));
            // The item's reporter points at the label's UITransform, which is where the tests read
            // each option's tooltip details.
            Set(item.GetComponent<DropDownItemReporter>(), "_transform", label.GetComponent<UITransform>());
            template.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
            var tmp = dropdown.GetComponent<TMP_Dropdown>();
            // m_Template and m_CaptionText are TMP_Dropdown's own serialized fields, filled by
            // reflection like the widget fields.
            Set(tmp, "m_Template", template.transform);
            Set(tmp, "m_CaptionText", caption.GetComponent<UITextMesh>());
            return root;
        }

        private static List<Transform> Items(UITextMeshDropdown dropdown) =>
            dropdown.GetComponentsInChildren<DropDownItemReporter>().Select(r => r.transform).ToList();

        [Fact]
        public void Dropdown_ShowsOptionsWithTooltipsFiltersBySearchReportsTheChoiceAndHoldsCancel()
        {
            using (var host = new GameHost())
            {
                var input = host.Resolve<IInputManager>();
                var cancels = 0;
                // Counts the Cancel presses that reach the Popup level, which shows whether an
                // open dropdown or a focused field swallows Cancel.
                input.AddInputCallback(InputLevel.Popup, InputActions.UI.Cancel, () => cancels++);
                var dropdown = Spawn<UITextMeshDropdown>(host, DropdownPrefab());
                var brenna = new TestDetails();
                // The first option has a plain tooltip text, the second a details instance, and
                // the third no tooltip at all.
                dropdown.SetDropdownOptions(new List<UITextMeshDropdown.Option>
                {
                    new UITextMeshDropdown.Option("Aldric", "A lord"),
                    new UITextMeshDropdown.Option("Brenna", tooltipDetailsInstance: brenna),
                    new UITextMeshDropdown.Option("Valda"),
                });
                var changes = 0;
                dropdown.OnDropdownValueChanged = () => changes++;

                dropdown.Show();
                // A few frames let the list be built and the search field take the selection.
                host.RunFrames(3);
                var items = Items(dropdown);
                var tooltips = items.Select(i => i.GetComponentInChildren<UITransform>().GetDetails(Vector2.zero)).ToList();
                Assert.Equal("A lord", ((PlainTextDetails)tooltips[0]).Text);
                Assert.Same(brenna, tooltips[1]);
                // An option without a tooltip still yields PlainTextDetails, with an empty text.
                Assert.Equal("", ((PlainTextDetails)tooltips[2]).Text);
                var search = dropdown.GetComponentsInChildren<UITextMeshInputField>().Single();
                Assert.Same(search.gameObject, EventSystem.current.currentSelectedGameObject);
                // "AL" keeps Aldric and Valda and hides Brenna, so the filter ignores case and
                // matches anywhere in the name.
                search.InputFieldValue = "AL";
                Assert.Equal(new[] { true, false, true }, items.Select(i => i.gameObject.activeSelf));
                // The two surviving 40-pixel items are restacked at 60 and 20, and the content
                // shrinks to 2 × 40 = 80, leaving no gap where Brenna was.
                Assert.Equal(new[] { 60f, 20f }, new[] { items[0], items[2] }.Select(i => ((RectTransform)i).anchoredPosition.y));
                Assert.Equal(80f, ((RectTransform)items[0].parent).sizeDelta.y);
                // While the list is open, Escape is taken by the dropdown and never reaches the
                // Popup callback.
                Press(host, Keyboard.current[Key.Escape]);
                Assert.Equal(0, cancels);

                Click(items[2]);
                host.RunFrames(1);
                // Clicking the third item sets the value to index 2, fires one change and closes
                // the list.
                Assert.Equal((2, 1, false), (dropdown.DropdownValue, changes, dropdown.IsExpanded));
                Press(host, Keyboard.current[Key.Escape]);
                // With the list closed, Cancel reaches the Popup level again.
                Assert.Equal(1, cancels);

                // Shown with the prefab's own options, before any were set: the items have no tooltips.
                var prefab = DropdownPrefab();
                // The prefab root is inactive, so the search must include inactive children to
                // find the TMP_Dropdown.
                prefab.GetComponentInChildren<TMP_Dropdown>(true).options.Add(new TMP_Dropdown.OptionData("Osric", null));
                var plain = Spawn<UITextMeshDropdown>(host, prefab);
                plain.Show();
                host.RunFrames(1);
                // An option added straight to TMP_Dropdown has no tooltip entry, so its item
                // returns null details rather than empty text.
                Assert.Null(Items(plain).Single().GetComponentInChildren<UITransform>().GetDetails(Vector2.zero));
            }
        }

        [Fact]
        public void Dropdown_OnAGamepadItsSelectableOpensTheListAndClosingItFreesCancel()
        {
            // The device exists before the host starts, and the finally block removes it even when
            // an assertion fails.
            var pad = InputSystem.AddDevice<Gamepad>();
            try
            {
                using (var host = new GameHost())
                {
                    var input = host.Resolve<IInputManager>();
                    var prefab = DropdownPrefab();
                    var selectable = Node("PadSelectable", prefab.transform, typeof(Selectable));
                    // Gives the dropdown its gamepad selectable, which GetSelectable returns
                    // below.
                    Set(prefab.GetComponent<UITextMeshDropdown>(), "_gamepadSelectable", selectable.GetComponent<Selectable>());
                    var dropdown = Spawn<UITextMeshDropdown>(host, prefab);
                    dropdown.SetDropdownOptions(new List<UITextMeshDropdown.Option> { new UITextMeshDropdown.Option("Aldric"), new UITextMeshDropdown.Option("Brenna") });
                    var changes = 0;
                    dropdown.OnDropdownValueChanged = () => changes++;
                    Press(host, pad.buttonSouth);
                    // One press of the south button switches the input mode to Gamepad, which the
                    // selection handoff below depends on.
                    Assert.Equal(InputMode.Gamepad, input.CurrentInputMode);

                    // Selecting the dropdown passes the selection on to its gamepad selectable; submit there opens the list.
                    dropdown.GetComponentInChildren<TMP_Dropdown>().Select();
                    host.RunFrames(1);
                    Assert.Same(dropdown.GetSelectable().gameObject, EventSystem.current.currentSelectedGameObject);
                    Press(host, pad.buttonSouth);
                    Assert.True(dropdown.IsExpanded);
                    // The open list sits one input level above a popup.
                    Assert.Equal(InputLevel.PopupInPopup, input.CurrentInputLevel);

                    // Picking the value it already has closes the list without a change; Cancel is freed all the same.
                    Click(Items(dropdown)[0]);
                    host.RunFrames(2);
                    Assert.Equal((false, 0), (dropdown.IsExpanded, changes));
                    // Closing the list, even without a change, drops the input level back to
                    // Default.
                    Assert.Equal(InputLevel.Default, input.CurrentInputLevel);
                }
            }
            finally
            {
                InputSystem.RemoveDevice(pad);
            }
        }

        private static GameObject FieldPrefab()
        {
            // Inactive root, like the other prefabs; the title key is localized to "Yes" when the
            // gamepad test opens the virtual keyboard.
            var field = Node("Field", null, typeof(TMP_InputField), typeof(UITextMeshInputField));
            field.GetComponent<UITextMeshInputField>().VirtualKeyboardSettings = new InputFieldVirtualKeyboardSettings { TitleKey = "Common/Yes" };
            return field;
        }

        [Fact]
        public void TextEntry_ReportsChangesAndSubmitAndEatsCancelWhileFocused()
        {
            using (var host = new GameHost())
            {
                var input = host.Resolve<IInputManager>();
                var cancels = 0;
                input.AddInputCallback(InputLevel.Popup, InputActions.UI.Cancel, () => cancels++);
                // Both fields come from factories resolved from the container, so they are
                // injected like prefab spawns.
                var field = host.Container.Resolve<UITextMeshInputFieldFactory>().Create();
                var legacy = host.Container.Resolve<UIInputFieldFactory>().Create();
                var calls = new List<string>();
                // The old-style field reports under "ended" and the new one under "changed", so
                // the shared calls list shows which field spoke and in what order.
                legacy.OnInputFieldChanged = f => calls.Add("ended " + f.InputFieldValue);
                field.OnInputFieldChanged = f => calls.Add("changed " + f.InputFieldValue);
                field.OnInputFieldChangedSimple = () => calls.Add("simple");
                field.OnSubmit = (f, text) => calls.Add("submit " + text);

                field.Select();
                // Select focuses the field at once, with no frame needed.
                Assert.True(field.Focused);
                field.InputFieldValue = "Aldric";
                Press(host, Keyboard.current[Key.Escape]);
                Assert.Equal(0, cancels);
                Press(host, Keyboard.current[Key.Enter]);
                // Setting the text fired the change callback and then the simple one, once each;
                // Enter then submitted the same text.
                Assert.Equal(new[] { "changed Aldric", "simple", "submit Aldric" }, calls);
                // Text that is not a number reads as 0.
                Assert.Equal(0, field.InputFieldValueInt);
                field.SetContentType(InputFieldContentType.IntegerNumber);
                field.InputFieldValue = "12a";
                // Under the integer content type the value "12a" reads as 12.
                Assert.Equal(12, field.InputFieldValueInt);

                // The old-style field reports its text when editing ends.
                EventSystem.current.SetSelectedGameObject(legacy.MonoTransform.gameObject);
                // Moving the selection to the old-style field takes focus away from the first one.
                Assert.False(field.Focused);
                legacy.InputFieldValue = "Brenna";
                EventSystem.current.SetSelectedGameObject(null);
                // Clearing the selection ends the edit, which is when the old-style field reports
                // its text.
                Assert.Equal("ended Brenna", calls.Last());
                Press(host, Keyboard.current[Key.Escape]);
                // With no field focused, Escape reaches the Popup callback.
                Assert.Equal(1, cancels);

                // A field made outside the container, with no input manager, still reports its submit.
                var loose = UnityEngine.Object.Instantiate(FieldPrefab());
                loose.SetActive(true);
                var looseField = loose.GetComponent<UITextMeshInputField>();
                looseField.OnSubmit = (f, text) => calls.Add("loose " + text);
                looseField.Select();
                looseField.InputFieldValue = "Cedric";
                Press(host, Keyboard.current[Key.Enter]);
                Assert.Equal("loose Cedric", calls.Last());
            }
        }

        [Fact]
        public void TextEntry_OnAGamepadTakesTheVirtualKeyboardsTextOrEditsInPlaceUntilCancel()
        {
            var pad = InputSystem.AddDevice<Gamepad>();
            try
            {
                using (var host = new GameHost())
                {
                    var input = host.Resolve<IInputManager>();
                    // DispatchProxy builds an IPlatformManager whose calls go to
                    // PlatformFileTests.OnScreenKeyboard; the cast gives access to its Shown
                    // titles and Typing result.
                    var platform = DispatchProxy.Create<IPlatformManager, PlatformFileTests.OnScreenKeyboard>();
                    var screen = (PlatformFileTests.OnScreenKeyboard)(object)platform;
                    // The child container falls back to the host's bindings and adds a virtual
                    // keyboard; fields made from host.Container itself get none.
                    var withKeyboard = new DiContainer(host.Container);
                    // The platform object is passed as an extra argument to VirtualKeyboard's
                    // constructor.
                    withKeyboard.Bind<IVirtualKeyboard>().FromInstance(host.Container.Instantiate<VirtualKeyboard>(new object[] { platform }));
                    // Which container Make is given decides whether the field receives the virtual
                    // keyboard.
                    UITextMeshInputField Make(DiContainer container)
                    {
                        var prefab = FieldPrefab();
                        var selectable = Node("PadSelectable", prefab.transform, typeof(Selectable));
                        Set(prefab.GetComponent<UITextMeshInputField>(), "_gamepadSelectable", selectable.GetComponent<Selectable>());
                        var made = container.InstantiatePrefab(prefab);
                        made.SetActive(true);
                        return made.GetComponent<UITextMeshInputField>();
                    }
                    var named = Make(withKeyboard);
                    var changes = new List<string>();
                    named.OnInputFieldChanged = f => changes.Add(f.InputFieldValue);
                    // Switches the input mode to Gamepad before the fields are used.
                    Press(host, pad.buttonSouth);

                    // Submit on its gamepad selectable opens the platform's keyboard, titled and filled from the field.
                    named.GetSelectable().Select();
                    Press(host, pad.buttonSouth);
                    Assert.Equal(new[] { "Yes" }, screen.Shown);
                    // While the platform keyboard is open, input is held at the OperatingSystem
                    // level.
                    Assert.Equal(InputLevel.OperatingSystem, input.CurrentInputLevel);
                    // Completing Typing returns the entered text to the field, and a frame later
                    // it is reported as a single change.
                    screen.Typing.TrySetResult("Brenna");
                    host.RunFrames(1);
                    Assert.Equal(new[] { "Brenna" }, changes);
                    Assert.Equal(InputLevel.Default, input.CurrentInputLevel);
                    // After the keyboard closes, the selection returns to the field's gamepad
                    // selectable.
                    Assert.Same(named.GetSelectable().gameObject, EventSystem.current.currentSelectedGameObject);

                    // Without a keyboard the field is edited in place; Cancel is eaten and hands the selection back.
                    var inPlace = Make(host.Container);
                    inPlace.GetSelectable().Select();
                    Press(host, pad.buttonSouth);
                    Assert.True(inPlace.Focused);
                    Assert.Same(inPlace.gameObject, EventSystem.current.currentSelectedGameObject);
                    // East is the gamepad's Cancel; the focused field uses it to stop editing and
                    // return the selection to its selectable.
                    Press(host, pad.buttonEast);
                    Assert.False(inPlace.Focused);
                    Assert.Same(inPlace.GetSelectable().gameObject, EventSystem.current.currentSelectedGameObject);
                    // Only the first field ever opened the platform keyboard.
                    Assert.Single(screen.Shown);
                }
            }
            finally
            {
                InputSystem.RemoveDevice(pad);
            }
        }

        [Fact]
        public void TimeEntry_KeepsMinutesSecondsAndSliderInStep()
        {
            var pad = InputSystem.AddDevice<Gamepad>();
            try
            {
                using (var host = new GameHost())
                {
                    var timer = (UITimeInputField)host.Container.Resolve<UITimeInputFieldFactory>().Create();
                    var slider = timer.GetComponentInChildren<Slider>();
                    var label = timer.GetComponentInChildren<UITextMesh>();
                    var changes = 0;
                    timer.OnInputFieldChanged = t => changes++;

                    // Slider steps are read here as 15 seconds with a 180-second maximum: 125 s
                    // gives 125 / 15 ≈ 8.33, shown as slider 8, and 2m 05s in the fields and
                    // label.
                    timer.SetSliderValues(15, 180);
                    timer.SetTotalSeconds(125);
                    Assert.Equal((2, 5, 8f, "2m 05s"), (timer.MinutesValue, timer.SecondsValue, slider.value, label.Text));
                    // Slider position 4 means 4 × 15 = 60 s, so the fields become 1 and 0; changes
                    // counts every report since the handler was set, which is four by this point.
                    slider.value = 4;
                    Assert.Equal((1, 0, "1m 0s", 4), (timer.MinutesValue, timer.SecondsValue, label.Text, changes));
                    timer.MinutesValue = 2;
                    timer.SecondsValue = 52;
                    // 2 minutes and 52 seconds are 172 s, and 172 / 15 ≈ 11.47 puts the slider at
                    // 11.
                    Assert.Equal((11f, 180), (slider.value, timer.SliderMaxSeconds));

                    // Typed into the fields, the time reaches the slider when the pad takes over; an emptied field counts as 0.
                    var fields = timer.GetComponentsInChildren<UITextMeshInputField>();
                    fields[0].InputFieldValue = "";
                    fields[1].InputFieldValue = "45";
                    // An empty minutes field counts as 0, but the slider keeps 11 until the
                    // gamepad takes over.
                    Assert.Equal((0, 11f), (timer.MinutesValue, slider.value));
                    Press(host, pad.buttonSouth);
                    host.RunFrames(1);
                    // With the pad active, 0m 45s = 45 s gives 45 / 15 = 3 on the slider.
                    Assert.Equal(3f, slider.value);
                }
            }
            finally
            {
                InputSystem.RemoveDevice(pad);
            }
        }

        private static GameObject PickerPrefab()
        {
            var root = Node("Picker", null, typeof(UIColorPicker));
            var square = Node("SaturationValue", root.transform, typeof(RawImage), typeof(ColorPickerSaturationValueHandler));
            var rect = (RectTransform)square.transform;
            (rect.pivot, rect.sizeDelta) = (Vector2.zero, new Vector2(200, 100));
            var handler = square.GetComponent<ColorPickerSaturationValueHandler>();
            Set(handler, "_image", square.GetComponent<RawImage>());
            var handle = Node("Handle", square.transform, typeof(Image));
            Set(handler, "_handle", handle.transform);
            Set(handler, "_handleColor", handle.GetComponent<Image>());
            var picker = root.GetComponent<UIColorPicker>();
            Set(picker, "_saturationValueHandler", handler);
            Set(picker, "_hueImage", Node("Hue", root.transform, typeof(RawImage)).GetComponent<RawImage>());
            Set(picker, "_colorImage", Node("Color", root.transform, typeof(RawImage)).GetComponent<RawImage>());
            Set(picker, "_hueSlider", Node("HueSlider", root.transform, typeof(Slider)).GetComponent<Slider>());
            Set(picker, "_hueHandle", Node("HueHandle", root.transform, typeof(Image)).GetComponent<Image>());
            return root;
        }

        [Fact]
        public void ColorPicker_GivesTheColourPickedWithTheHueSliderAndTheSquare()
        {
            using (var host = new GameHost())
            {
                var picker = Spawn<UIColorPicker>(host, PickerPrefab());
                var square = picker.GetComponentInChildren<ColorPickerSaturationValueHandler>();
                var swatch = (Texture2D)picker.transform.Find("Color").GetComponent<RawImage>().texture;
                var picked = new List<Color>();
                // picked receives every colour the picker reports, so picked.Last() is the latest
                // change.
                picker.onChanged = picked.Add;

                picker.color = Color.cyan;
                // Cyan has hue 0.5, which the hue slider takes.
                Assert.Equal((0.5f, Color.cyan), (picker.GetComponentInChildren<Slider>().value, picked.Last()));
                picker.GetComponentInChildren<Slider>().value = 1f / 3;
                // Cyan is fully saturated and bright, so moving the hue to 1/3 gives pure green.
                Assert.Equal(Color.green, picked.Last());
                square.OnBeginDrag(new PointerEventData(EventSystem.current) { position = new Vector2(150, 50) });
                // 150 / 200 = 0.75 saturation and 50 / 100 = 0.5 value, at the hue of 1/3 set
                // above.
                Assert.Equal(Color.HSVToRGB(1f / 3, 0.75f, 0.5f), picker.color);
                Assert.Equal(picker.color, picked.Last());
                // The swatch texture is filled with the picked colour; pixel (3, 3) is compared in
                // 8-bit form to avoid float rounding.
                Assert.Equal((Color32)picker.color, (Color32)swatch.GetPixel(3, 3));
                Assert.Equal(new Vector2(150, 50), ((RectTransform)square.transform.Find("Handle")).anchoredPosition);

                // Dragged out of the square, the point is held at its edge.
                square.OnDrag(new PointerEventData(EventSystem.current) { position = new Vector2(-20, 300) });
                // A point left of and above the square clamps to saturation 0 and value 1, which
                // is white at any hue.
                Assert.Equal((0f, 1f), (picker.saturation, picker.value));
                Assert.Equal(Color.white, picked.Last());

                // Destroyed, it frees the textures it made.
                UnityEngine.Object.Destroy(picker.gameObject);
                // Destroy takes effect at the end of the frame; afterwards Unity's null check
                // shows the swatch texture was destroyed too.
                host.RunFrames(1);
                Assert.True(swatch == null);
            }
        }

        [Fact]
        public void MultiSelection_ListsPooledToggleRowsCallsTheirCallbacksAndClosesFromTheBlocker()
        {
            using (var host = new GameHost())
            {
                var prefab = Node("Popup", null, typeof(UIMultiSelectionPopup));
                var list = Node("List", prefab.transform);
                // The row prefab sits inside the list, so made below counts it along with the rows
                // built from it.
                var row = Node("Row", list.transform, typeof(UIToggle), typeof(Toggle));
                Node("Label", row.transform, typeof(UITextMesh));
                Set(prefab.GetComponent<UIMultiSelectionPopup>(), "_itemPrefab", row);
                Set(prefab.GetComponent<UIMultiSelectionPopup>(), "_uiBlocker", Node("Blocker", prefab.transform, typeof(Button)).GetComponent<Button>());
                var popup = Spawn<UIMultiSelectionPopup>(host, prefab);
                var calls = new List<string>();
                var closed = 0;
                popup.OnClosed = () => closed++;
                List<UIToggle> Rows() => popup.GetComponentsInChildren<UIToggle>().ToList();

                popup.Add("Aldric", "A lord", true, true, on => calls.Add("Aldric " + on));
                // Brenna's row, added with false as its fourth argument, ignores its click;
                // Aldric's click flips it from true to False.
                popup.Add("Brenna", "Locked", false, false, on => calls.Add("Brenna " + on));
                Assert.Equal(new[] { "Aldric", "Brenna" }, Rows().Select(r => r.Text));
                Assert.Equal(new[] { true, false }, Rows().Select(r => r.ToggleValue));
                Assert.Equal("Locked", Rows()[1].Tooltip.Text);
                Click(Rows()[0].GetSelectable());
                Click(Rows()[1].GetSelectable());
                Assert.Equal(new[] { "Aldric False" }, calls);

                // Cleared and refilled, the rows are reused in the new order and report to their new owners only.
                var made = list.transform.childCount;
                popup.Clear();
                // After Clear no active rows remain.
                Assert.Empty(Rows());
                popup.Add("Valda", "", false, true, on => calls.Add("Valda " + on));
                Click(Rows()[0].GetSelectable());
                // The child count is unchanged after the refill, so Valda's row is a reused one
                // rather than a new object.
                Assert.Equal((made, "Valda"), (list.transform.childCount, Rows().Single().Text));
                // Only Valda's callback fired; the reused row no longer calls Aldric's.
                Assert.Equal(new[] { "Aldric False", "Valda True" }, calls);

                Click(popup.transform.Find("Blocker"));
                // Clicking the blocker closes the popup once and deactivates it.
                Assert.Equal((1, false), (closed, popup.Active));
            }
        }

        [Fact]
        public void Details_AreDrawnIntoThePanelAndPooledAsTooltipSources()
        {
            using (var host = new GameHost())
            {
                var localization = host.Resolve<ILocalizationHandler>();
                // Details objects are drawn under a Canvas, which the tooltip bounds check later
                // relies on.
                var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
                var panel = Node("Panel", canvas.transform, typeof(UITransform)).GetComponent<UITransform>();
                var drawer = host.Resolve<IDetailsDrawer>();
                List<string> Texts() => panel.GetComponentsInChildren<UITextMesh>().Select(t => t.Text).ToList();

                drawer.StartBuild(panel, panel);
                // TitleKey and Title are both localized, to "Yes" and "No", ahead of the body
                // text.
                new PlainTextDetails { TitleKey = "Common/Yes", Title = "Common/No", Text = "Plain" }.Draw(drawer, localization);
                new TestDetails().Draw(drawer, localization);
                // An empty PlainTextDetails adds no text, which is why "Brenna" is the last entry.
                new PlainTextDetails().Draw(drawer, localization);
                Assert.Equal(new[] { "Yes", "No", "Plain", "Brenna" }, Texts());
                Assert.Equal(FontColor.Limestone, panel.GetComponentInChildren<UITextMesh>().FontColor);
                Assert.NotNull(panel.GetComponentInChildren<DetailsImageDivider>().DividerImage);
                // A Large space is 24 units of preferred height.
                Assert.Equal(24f, panel.GetComponentInChildren<DetailsEmptySpace>().LayoutElement.preferredHeight);
                Assert.True(drawer.CalculateTextContentWidth() > 0);
                drawer.Clear();
                host.RunFrames(1);
                // Clear destroys the drawn children, which are gone after one frame.
                Assert.Equal(0, panel.transform.childCount);

                var pool = host.Resolve<DetailsBehaviour.Pool>();
                var details = new TestDetails();
                var source = pool.Spawn(details);
                source.transform.SetParent(canvas.transform, false);
                // A freshly spawned source has no screen bounds until it has run a frame under the
                // canvas.
                Assert.Null(source.ScreenBounds);
                ((RectTransform)source.transform).sizeDelta = new Vector2(100, 40);
                ((RectTransform)source.transform).anchoredPosition = new Vector2(300, 200);
                host.RunFrames(1);
                // Once started under the canvas it gives the tooltip its place on the screen.
                Assert.Equal(new Rect(250, 180, 100, 40), source.ScreenBounds);
                Assert.Same(details, source.GetDetails(Vector2.zero));
                pool.Despawn(source);
                // Despawning clears the source's details and deactivates it for reuse.
                Assert.Equal((null, false), (source.GetDetails(Vector2.zero), source.gameObject.activeSelf));
            }
        }

        [Fact]
        public void Details_RowsInputLabelsFrameIconsAndSidePanelsGoWhereTheyBelong()
        {
            using (var host = new GameHost())
            {
                var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
                var panel = Node("Panel", canvas.transform, typeof(UITransform)).GetComponent<UITransform>();
                var icons = Node("Icons", canvas.transform, typeof(UITransform)).GetComponent<UITransform>();
                var drawer = host.Resolve<IDetailsDrawer>();
                // Lists the text of each direct child, with null for a child that has no
                // UITextMesh of its own.
                List<string> Texts(Transform parent) => parent.Cast<Transform>().Select(c => c.GetComponent<UITextMesh>()?.Text).ToList();

                // Body content goes under panel and frame icons under the separate icons parent.
                drawer.StartBuild(panel, icons);
                drawer.AddTextLeftRight("Gold", "12");
                drawer.AddLabelsWithInputTypes("Select", InputType.LeftMouseClick, "Back", InputType.RightMouseClick, separatorSpaces: 2);
                drawer.AddLabelsWithInputTypes(null, InputType.NoInput);
                drawer.AddFrameTopHex(drawer.GetTroopIcon());
                drawer.RegisterSidePanelDescription(new DetailsSidePanelDescription { Title = "Lore" });
                // The left-right row is one child of the panel holding the two texts.
                Assert.Equal(new[] { "Gold", "12" }, Texts(panel.transform.GetChild(0)));
                // The two labels are joined on one line, each after its input's sprite tag, with
                // separatorSpaces adding the two spaces between the pairs.
                Assert.Equal(new[] { null, "<sprite name=Icons-Font-PressLeftMouseBtn> Select  <sprite name=Icons-Font-PressRightMouseBtn> Back", null }, Texts(panel.transform));
                Assert.Equal(8f, panel.GetComponentInChildren<DetailsEmptySpace>().LayoutElement.minHeight);
                // The frame icon goes under icons, not under the body panel.
                Assert.Same(drawer.GetTroopIcon(), icons.GetComponentInChildren<UIImage>().Sprite);
                Assert.Equal("Lore", drawer.AllSidePanels.Single().Title);

                // A new build starts over.
                drawer.StartBuild(panel, icons);
                host.RunFrames(1);
                // Starting a new build clears both parents and the side panels; the destroyed
                // children are gone after one frame.
                Assert.Equal((0, 0), (panel.transform.childCount, icons.transform.childCount));
                Assert.Empty(drawer.AllSidePanels);
            }
        }

        [Fact]
        public void FactoryToggleAndDropdown_KeepTheirTooltips()
        {
            using (var host = new GameHost())
            {
                var toggle = host.Container.Resolve<UIToggleFactory>().Create();
                var dropdown = host.Container.Resolve<UITextMeshDropdownFactory>().Create();
                toggle.SetTooltip("Aldric");
                dropdown.SetTooltip("Brenna");
                // Toggles and dropdowns made by their factories return the tooltip text they were
                // given.
                Assert.Equal(("Aldric", "Brenna"), (toggle.Tooltip.Text, dropdown.Tooltip.Text));

                // A toggle labelled by a plain Text keeps the tooltip itself.
                var plain = Node("Plain", null, typeof(Toggle));
                Node("Label", plain.transform, typeof(Text));
                // UIToggle is added while the object is inactive, so it starts only at SetActive,
                // when its Text label already exists.
                var legacy = plain.AddComponent<UIToggle>();
                plain.SetActive(true);
                legacy.SetTooltip("Cedric");
                // The tooltip comes back as PlainTextDetails carrying the text that was set.
                Assert.Equal("Cedric", ((PlainTextDetails)legacy.GetDetails(Vector2.zero)).Text);
            }
        }

        /// <summary>
        /// Details used both as a tooltip instance, compared by reference, and as drawn content: a
        /// divider, a large space and the text "Brenna", in that order.
        /// </summary>
        private class TestDetails : IDetails
        {
            public DetailsFrame Frame => DetailsFrame.Medium;
            public bool IsSecondary { get; set; }
            public void Draw(IDetailsDrawer drawer, ILocalizationHandler loc)
            {
                drawer.AddImageDivider();
                drawer.AddSpace(DetailsEmptySpace.DetailsSpaceSize.Large);
                drawer.AddText("Brenna");
            }
        }
    }
}
