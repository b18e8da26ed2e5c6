/*
 * Drives UI code in a booted GameHost: widget factories and pools, and the selection-layer stack,
 * which decides which layer is interactable and what is selected. It also covers gamepad
 * navigation between selectables, auto-scrolling to the selected item and a paging scroll view.
 * The helpers build UI objects by hand, often inactive first so that serialized private fields can
 * be set before Awake, and only then activate them. Input arrives as queued Input System events
 * followed by frames. The layer and navigation tests run inside WithPad, because in keyboard and
 * mouse mode the stack does not select anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fennelia.Utilities;
using Host;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class UIPoolTests : BootTest
    {
        /// <summary>
        /// The object the current EventSystem holds as selected; null when nothing is.
        /// </summary>
        private static GameObject Selected => EventSystem.current.currentSelectedGameObject;

        /// <summary>
        /// A press is a down event, a frame to process it, an up event and another frame, so each
        /// press costs two frames.
        /// </summary>
        private static void Press(GameHost host, InputControl control)
        {
            InputSystem.QueueDeltaStateEvent(control, 1f);
            host.RunFrames(1);
            InputSystem.QueueDeltaStateEvent(control, 0f);
            host.RunFrames(1);
        }

        // Boots with a gamepad, whose first press puts the input in gamepad mode; the pad goes at the end.
        private static void WithPad(Action<GameHost, Gamepad> test)
        {
            // The pad is added before the host boots and stays for the whole test body.
            var pad = InputSystem.AddDevice<Gamepad>();
            try
            {
                using (var host = new GameHost())
                {
                    Press(host, pad.buttonSouth);
                    test(host, pad);
                }
            }
            finally
            {
                // Removed in finally, so a failing test leaves no gamepad behind for the next one.
                InputSystem.RemoveDevice(pad);
            }
        }

        /// <summary>
        /// Makes a 100x40 rect under parent, or at the root when parent is null, placed y units
        /// from its anchor, and adds T to it. Callers pass -50 * i, which stacks the rects with 10
        /// units between them.
        /// </summary>
        private static T Ui<T>(string name, Component parent, float y = 0) where T : Component
        {
            var made = new GameObject(name, typeof(RectTransform));
            made.transform.SetParent(parent?.transform, false);
            ((RectTransform)made.transform).anchoredPosition = new Vector2(0, y);
            ((RectTransform)made.transform).sizeDelta = new Vector2(100, 40);
            return made.AddComponent<T>();
        }

        /// <summary>
        /// Searches all active descendants by name; First throws if none matches.
        /// </summary>
        private static Selectable Button(Component parent, string name) =>
            parent.GetComponentsInChildren<Selectable>().First(s => s.name == name);

        [Fact]
        public void Factories_CreateWidgetsAndPoolsSpawnDespawnAndListThem()
        {
            using (var host = new GameHost())
            {
                // Each factory returns a working widget whose setters reach its component.
                var text = host.Resolve<UITextFactory>().Create();
                text.Text = "Hi";
                var toggle = host.Resolve<UIToggleFactory>().Create();
                toggle.ToggleValue = true;
                var dropdown = host.Resolve<UIDropdownFactory>().Create();
                dropdown.SetDropdownOptions(new List<UIDropdown.Option> { new UIDropdown.Option("One"), new UIDropdown.Option("Two") });
                dropdown.DropdownValue = 1;
                var meshDropdown = host.Resolve<UITextMeshDropdownFactory>().Create();
                meshDropdown.SetDropdownOptions(new List<UITextMeshDropdown.Option> { new UITextMeshDropdown.Option("One"), new UITextMeshDropdown.Option("Two") });
                // The mesh dropdown is checked by its option count, 2 here.
                Assert.Equal(("Hi", true, 1, 2), (text.Text, toggle.ToggleValue, dropdown.DropdownValue, meshDropdown.DropdownValueCount));
                Assert.True(host.Resolve<UITransformFactory>().Create().Active);

                var texts = host.Resolve<IUITextPool>();
                var a = texts.Spawn();
                var b = texts.Spawn();
                texts.Despawn(a);
                // AllItems keeps spawn order and still lists the despawned item; ActiveItems and
                // InactiveItems split it between them.
                Assert.Equal(new[] { a, b }, texts.AllItems);
                Assert.Equal(new[] { b }, texts.ActiveItems);
                Assert.Equal(new[] { a }, texts.InactiveItems);
                Assert.Equal((false, true), (a.Active, b.Active));
                // Returning an item twice is refused.
                Assert.Throws<ZenjectException>(() => texts.Despawn(a));
                // Spawn reuses the inactive item rather than making a third, leaving two in all
                // and none inactive.
                Assert.Same(a, texts.Spawn());
                Assert.Equal((2, 0), (texts.AllItems.Count, texts.InactiveItems.Count));

                var transforms = host.Resolve<IUITransformPool>();
                // A spawn after a despawn reuses the same transform, so only one item exists.
                transforms.Despawn(transforms.Spawn());
                transforms.Spawn();
                Assert.Equal((1, 1, 0), (transforms.AllItems.Count, transforms.ActiveItems.Count, transforms.InactiveItems.Count));

                var pool = host.Resolve<IUIPool<IUITransform>>();
                var items = new[] { pool.Spawn(), pool.Spawn(), pool.Spawn() };
                // DespawnAll returns all three at once: none is active and each item's Active is
                // false.
                pool.DespawnAll();
                Assert.Equal((0, 0), (pool.ActiveItems.Count, pool.NumActive));
                Assert.All(items, i => Assert.False(i.Active));
            }
        }

        // A layer as a scene would hold it, made through the container so that its stack is injected before Awake.
        private static UISelectionLayer Layer(GameHost host, string name, bool pushOnAwake, params string[] buttons)
        {
            // The template stays inactive while it is built, so Awake runs only on the
            // container-made copy, after injection.
            var prefab = new GameObject(name, typeof(RectTransform));
            prefab.SetActive(false);
            var layer = prefab.AddComponent<UISelectionLayer>();
            // _canvasGroup is private and is set by reflection; without it the layer logs an error
            // and never joins the stack, as the bare layer in the second layer test shows.
            typeof(UISelectionLayer).GetField("_canvasGroup", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(layer, prefab.AddComponent<CanvasGroup>());
            // _pushOnAwake is filled through JSON the way serialized data would fill it; ToLower
            // turns the bool into JSON true or false.
            JsonUtility.FromJsonOverwrite($"{{\"_pushOnAwake\":{pushOnAwake.ToString().ToLower()}}}", layer);
            for (var i = 0; i < buttons.Length; i++)
            {
                var button = Ui<Button>(buttons[i], layer, -50 * i);
                // The first button becomes the default selection; ??= keeps it when later buttons
                // are added.
                layer.DefaultSelectable ??= button;
            }
            // Copying the inactive template gives an inactive copy that the container injects;
            // SetActive(true) then runs Awake with the stack already in place.
            var made = host.Container.InstantiatePrefabForComponent<UISelectionLayer>(prefab);
            made.gameObject.SetActive(true);
            // Only the copy is kept; Destroy removes the template at the end of the frame.
            Object.Destroy(prefab);
            return made;
        }

        [Fact]
        public void SelectionLayers_OnlyTheTopIsInteractableAndTheSelectionIsSavedAndRestored() => WithPad((host, pad) =>
        {
            var stack = host.Resolve<IUISelectionLayerStack>();
            // Menu pushes itself on Awake, while Dialog only registers, so Menu starts on top.
            var menu = Layer(host, "Menu", true, "Play", "Quit");
            var dialog = Layer(host, "Dialog", false, "Yes", "No");
            var chosen = new List<string>();
            stack.OnSelect = s => chosen.Add(s.name);
            host.RunFrames(1);
            // A frame later the menu's default, Play, is selected and only the top layer is
            // interactable.
            Assert.Equal((true, false, "Play"), (menu.Interactable, dialog.Interactable, Selected.name));

            // Quit is selected by hand; the push saves it and selects Dialog's default at once,
            // without waiting for a frame.
            Button(menu, "Quit").Select();
            stack.Push(dialog);
            Assert.Equal((false, true, "Yes"), (menu.Interactable, dialog.Interactable, Selected.name));
            host.RunFrames(1);
            // Popping restores the saved Quit, not the menu's default.
            stack.Pop(dialog);
            Assert.Equal((true, false, "Quit"), (menu.Interactable, dialog.Interactable, Selected.name));
            host.RunFrames(1);
            // Quit was picked by hand just before the push, with no tick in between, so it shows
            // only once the pop restores it.
            Assert.Equal(new[] { "Play", "Yes", "Quit" }, chosen);

            // A layer that was never registered cannot be pushed; one that is not on the stack is not popped.
            Assert.Throws<ArgumentException>(() => stack.Push(new VirtualSelectionLayer()));
            // TryPop returns false rather than throwing for a layer that is not on the stack.
            Assert.False(stack.TryPop(dialog));
        });

        [Fact]
        public void SelectionLayers_TickRestoresStepsToANeighbourOrTakesTheDefault() => WithPad((host, pad) =>
        {
            var stack = host.Resolve<IUISelectionLayerStack>();
            var menu = Layer(host, "Menu", true, "Play", "Load", "Quit");
            var chosen = new List<string>();
            stack.OnSelect = s => chosen.Add(s == null ? "none" : s.name);
            host.RunFrames(1);
            // Clearing the selection leaves it to the next tick to put back the default.
            EventSystem.current.SetSelectedGameObject(null);
            host.RunFrames(1);
            Button(menu, "Quit").Select();
            host.RunFrames(1);
            // A selection that stops being interactable is replaced by its neighbour, Load, not by
            // the default.
            Button(menu, "Quit").interactable = false;
            host.RunFrames(1);
            Assert.Equal("Load", Selected.name);
            // Destroy takes effect at the end of the frame, so two frames pass before the tick
            // finds nothing selected and takes the default.
            Object.Destroy(Selected);
            host.RunFrames(2);

            // A virtual layer needs no selection: the stack only reports what is selected.
            var overlay = new VirtualSelectionLayer();
            stack.Register(overlay);
            // With the virtual layer on top, the stack reports a null selection, recorded as none.
            stack.Push(overlay);
            host.RunFrames(2);
            // Unregistering the top layer takes it off the stack, and the menu's default is
            // selected again.
            stack.Unregister(overlay);
            host.RunFrames(1);
            // In order: Play at start, Play after the clear, Quit seen by a tick, Load as the
            // neighbour, Play after the destroy, none under the virtual layer, Play once it is
            // gone.
            Assert.Equal(new[] { "Play", "Play", "Quit", "Load", "Play", "none", "Play" }, chosen);

            // A destroyed layer leaves the stack; one without a CanvasGroup never joins it.
            var dialog = Layer(host, "Dialog", true, "Yes");
            // A layer that pushes on Awake takes the selection as soon as it is made, before any
            // frame runs.
            Assert.Equal("Yes", Selected.name);
            // Destroying the pushed layer's object takes it off the stack within a frame, and the
            // menu's Play comes back.
            Object.Destroy(dialog.gameObject);
            host.RunFrames(1);
            Assert.Equal(("Play", false), (Selected.name, stack.IsLayerOnStack(dialog)));
            var errors = new List<string>();
            // Errors are gathered only while the bare layer wakes.
            LogCallback collect = (message, _, type) => errors.Add(message);
            Application.logMessageReceived += collect;
            var bare = new GameObject("Bare");
            bare.SetActive(false);
            // Injected while inactive, so the stack is there when Awake runs on SetActive(true).
            host.Container.Inject(bare.AddComponent<UISelectionLayer>());
            bare.SetActive(true);
            Application.logMessageReceived -= collect;
            Assert.Contains(errors, e => e.EndsWith("is missing a CanvasGroup."));
            // Having failed to register, the bare layer cannot be pushed.
            Assert.Throws<ArgumentException>(() => stack.Push(bare.GetComponent<UISelectionLayer>()));
        });

        [Fact]
        public void SelectionLayers_FocusStaysOnTheTopLayerAndMouseUsersKeepTheirOwn() => WithPad((host, pad) =>
        {
            var stack = host.Resolve<IUISelectionLayerStack>();
            var menu = Layer(host, "Menu", true, "Play", "Quit");
            Button(menu, "Quit").Select();
            host.RunFrames(1);
            // A list whose items are made at run time has no default: focus steps over to it, not back under it.
            var list = Layer(host, "List", false, "First", "Second");
            // With no default, the stack has to find a selectable in the list by itself.
            list.DefaultSelectable = null;
            ((RectTransform)list.transform).anchoredPosition = new Vector2(300, 0);
            stack.Push(list);
            host.RunFrames(2);
            // Second sits at the same height as Quit, y -50, so stepping across from Quit lands on
            // it rather than on First.
            Assert.Equal("Second", Selected.name);
            stack.Pop(list);

            // A key press switches the input manager to keyboard and mouse mode.
            Press(host, Keyboard.current[Key.K]);
            Assert.Equal(InputMode.KeyboardMouse, host.Resolve<IInputManager>().CurrentInputMode);
            var dialog = Layer(host, "Dialog", true, "Yes");
            host.RunFrames(2);
            // In that mode the pushed dialog selects nothing, even after two frames.
            Assert.Null(Selected);
            // The user's own pick, Play, made while the dialog is up, is still selected after the
            // pop.
            Button(menu, "Play").Select();
            stack.Pop(dialog);
            Assert.Equal("Play", Selected.name);
        });

        [Fact]
        public void Navigation_MovesBetweenHoldersAndPassesSelectSubmitAndCancelOn() => WithPad((host, pad) =>
        {
            // A root canvas; the three selectables are stacked 50 apart under it.
            var canvas = Ui<Canvas>("Canvas", null);
            var items = new[] { "A", "B", "C" }.Select((n, i) => Ui<UISelectable>(n, canvas, -50 * i)).ToArray();
            var log = new List<string>();
            for (var i = 0; i < items.Length; i++)
            {
                var item = items[i];
                // Up is the item before and down the item after; the ends get null, so there is no
                // wraparound.
                item.SetVerticalNavigation(i > 0 ? items[i - 1] : null, i < items.Length - 1 ? items[i + 1] : null);
                // Selection reports both gain (+) and loss (-), so each move logs two entries.
                item.onSelect = on => log.Add(item.name + (on ? "+" : "-"));
                item.onSubmit = () => log.Add(item.name + " submit");
                item.onCancel = () => log.Add(item.name + " cancel");
            }
            // FocusOn selects A directly, which logs A+.
            items[0].FocusOn();
            Press(host, pad.dpad.down);
            Press(host, pad.dpad.down);
            // Below the last one there is no neighbour: the selection stays.
            Press(host, pad.dpad.down);
            Press(host, pad.buttonSouth);
            Press(host, pad.buttonEast);
            // The third down logs nothing, then south submits and east cancels on C.
            Assert.Equal(new[] { "A+", "A-", "B+", "B-", "C+", "C submit", "C cancel" }, log);
        });

        [Fact]
        public void Navigation_ProxyRelaysEventsAndEachExplicitAxisReplacesTheOther() => WithPad((host, pad) =>
        {
            var canvas = Ui<Canvas>("Canvas", null);
            var a = Ui<UISelectable>("A", canvas);
            var below = Ui<UISelectable>("Below", canvas, -50);
            // Right sits 150 to the right of A, at the same height.
            var right = Ui<UISelectable>("Right", canvas);
            ((RectTransform)right.transform).anchoredPosition = new Vector2(150, 0);
            var proxy = right.gameObject.AddComponent<UISelectionProxy>();
            var log = new List<string>();
            proxy.OnSelect += (p, e) => log.Add("select");
            proxy.OnDeselect += (p, e) => log.Add("deselect");
            proxy.OnSubmit += (p, e) => log.Add("submit");
            proxy.OnCancel += (p, e) => log.Add("cancel");
            // Setting the horizontal neighbours after the vertical ones drops the vertical ones,
            // so down from A does not reach Below.
            a.SetVerticalNavigation(null, below);
            a.SetHorizontalNavigation(null, right);
            // Right has no navigation, so left from Right leaves it selected.
            right.SetNavigationNone();
            a.FocusOn();
            Press(host, pad.dpad.down);
            Assert.Equal("A", Selected.name);
            Press(host, pad.dpad.right);
            Press(host, pad.dpad.left);
            Press(host, pad.buttonSouth);
            Press(host, pad.buttonEast);
            Assert.Equal("Right", Selected.name);
            // Reaching Right logs select, and staying there logs no deselect; south and east reach
            // the proxy as submit and cancel.
            Assert.Equal(new[] { "select", "submit", "cancel" }, log);
            // After ClearCallbacks, moving focus off Right raises no deselect, so the log keeps
            // its three entries.
            proxy.ClearCallbacks();
            a.FocusOn();
            Assert.Equal(3, log.Count);
        });

        // Four 100 high items and a row of two cells in a 100x200 view, the content starting at the top.
        private static ScrollRect ScrollList(Component canvas, string settings)
        {
            var scroll = Ui<RectTransform>("Scroll", canvas).gameObject;
            // Kept inactive until AutoScrollToSelected is filled from the settings JSON, so that
            // it wakes with them.
            scroll.SetActive(false);
            var rect = scroll.AddComponent<ScrollRect>();
            rect.viewport = Ui<RectTransform>("Viewport", scroll.transform);
            rect.viewport.sizeDelta = new Vector2(100, 200);
            // Content 1000 high and top-aligned at 0; the 200 high viewport shows 0..200 of it.
            rect.content = Top(Ui<RectTransform>("Content", rect.viewport), 0, 1000);
            for (var i = 0; i < 4; i++)
            {
                // The items span 0..100, 100..200, 200..300 and 300..400 below the content's top.
                Top(Ui<Button>("Item" + i, rect.content).transform, -100 * i, 100);
            }
            // The row spans 400..500; Cell1 sits 150 to the right, outside the 100 wide view.
            var row = Top(Ui<AutoScrollParent>("Row", rect.content).transform, -400, 100);
            Top(Ui<Button>("Cell0", row).transform, 0, 100);
            Top(Ui<Button>("Cell1", row).transform, 0, 100).anchoredPosition = new Vector2(150, 0);
            JsonUtility.FromJsonOverwrite(settings, scroll.AddComponent<AutoScrollToSelected>());
            scroll.SetActive(true);
            return rect;
        }

        /// <summary>
        /// Anchors and pivot at the top centre, so y counts down from the parent's top edge and the
        /// item spans from y down to y - height.
        /// </summary>
        private static RectTransform Top(Transform item, float y, float height)
        {
            var rect = (RectTransform)item;
            rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0.5f, 1);
            rect.anchoredPosition = new Vector2(0, y);
            rect.sizeDelta = new Vector2(100, height);
            return rect;
        }

        [Fact]
        public void AutoScroll_BringsTheSelectedItemIntoView()
        {
            using (var host = new GameHost())
            {
                var canvas = Ui<Canvas>("Canvas", null);
                var rect = ScrollList(canvas, "{}");
                // Item3 spans 300..400, so moving the content up by 200 shows 200..400 and puts
                // its bottom at the view's lower edge.
                Button(rect.content, "Item3").Select();
                host.RunFrames(30);
                Assert.Equal(new Vector2(0, 200), rect.content.anchoredPosition);
                // A cell of the row, found through its AutoScrollParent, moves the view on both axes.
                Button(rect.content, "Cell1").Select();
                host.RunFrames(30);
                Assert.Equal(new Vector2(-150, 300), rect.content.anchoredPosition);
                // A selectable outside the list is not followed.
                rect.GetComponent<AutoScrollToSelected>().ForceFocusOn(Ui<Button>("Outside", canvas), true);
                Assert.Equal(new Vector2(-150, 300), rect.content.anchoredPosition);
                // Item0, at the top, scrolls the content back to zero.
                Button(rect.content, "Item0").Select();
                host.RunFrames(30);
                Assert.Equal(Vector2.zero, rect.content.anchoredPosition);
            }
        }

        [Fact]
        public void AutoScroll_RefreshesLateSnapsWithPaddingStopsWhenDisabledAndNeedsItsContent()
        {
            using (var host = new GameHost())
            {
                var canvas = Ui<Canvas>("Canvas", null);
                // No animation, so positions change within the call; 10 units of vertical padding;
                // and a refresh delayed after enabling.
                var rect = ScrollList(canvas, "{\"_animate\":false,\"_verticalPadding\":10,\"_delayRefreshOnEnable\":true}");
                // The refresh is still delayed, so selecting Item2 right after enabling leaves the
                // content at zero.
                Button(rect.content, "Item2").Select();
                Assert.Equal(Vector2.zero, rect.content.anchoredPosition);
                host.RunFrames(1);
                // Item3 ends at 400, plus 10 of padding makes 410, and 410 - 200 = 210.
                Button(rect.content, "Item3").Select();
                Assert.Equal(new Vector2(0, 210), rect.content.anchoredPosition);
                // Once disabled it stops following, so Item0 leaves the content at 210.
                rect.GetComponent<AutoScrollToSelected>().enabled = false;
                Button(rect.content, "Item0").Select();
                Assert.Equal(new Vector2(0, 210), rect.content.anchoredPosition);

                // On an object without a ScrollRect, Refresh throws.
                var bare = Ui<AutoScrollToSelected>("Bare", canvas);
                Assert.Throws<InvalidOperationException>(() => bare.Refresh());
            }
        }

        /// <summary>
        /// Starts each scroll in turn and gives it up to 60 frames to complete, failing if it has
        /// not. Records the content's position on the scroll axis once each one is done.
        /// </summary>
        private static List<float> Run(GameHost host, ScrollRect rect, params Func<Async>[] scrolls)
        {
            var positions = new List<float>();
            foreach (var scroll in scrolls)
            {
                var done = scroll();
                for (var i = 0; i < 60 && !done.IsCompleted; i++)
                {
                    host.RunFrames(1);
                }
                Assert.True(done.IsCompleted);
                // A horizontal view reports x; the vertical test switches horizontal off so that y
                // is read.
                positions.Add(rect.horizontal ? rect.content.anchoredPosition.x : rect.content.anchoredPosition.y);
            }
            return positions;
        }

        [Fact]
        public void ScrollView_PagesAndCentresCompletingOnArrival()
        {
            using (var host = new GameHost())
            {
                var canvas = Ui<Canvas>("Canvas", null);
                var go = new GameObject("View", typeof(RectTransform), typeof(ScrollRect), typeof(UIScrollView));
                go.transform.SetParent(canvas.transform, false);
                ((RectTransform)go.transform).sizeDelta = new Vector2(100, 300);
                var view = go.GetComponent<UIScrollView>();
                var rect = go.GetComponent<ScrollRect>();
                rect.horizontal = false;
                // Ten items 100 high, centred at 50, 150 ... 950 below the top; with a 300 high
                // view the content can move from 0 to 700.
                rect.content = Top(Ui<RectTransform>("Content", go.transform), 0, 1000);
                var items = new UITransform[10];
                for (var i = 0; i < items.Length; i++)
                {
                    items[i] = Ui<UITransform>("Item" + i, rect.content);
                    Top(items[i].transform, -100 * i - 50, 100).pivot = new Vector2(0.5f, 0.5f);
                }

                // The third page would pass the end: it stops there.
                Assert.Equal(new[] { 300f, 600f, 700f, 400f, 400f, 0f },
                    Run(host, rect, view.ScrollNext, view.ScrollNext, view.ScrollNext, view.ScrollPrevious, () => view.ScrollTo(items[5]), () => view.ScrollTo(items[0])));

                // A new scroll completes the one under way; the pointer entering stops it where it is.
                var first = view.ScrollNext();
                host.RunFrames(2);
                // Starting a second scroll completes the first at once.
                var second = view.ScrollNext();
                Assert.True(first.IsCompleted);
                host.RunFrames(2);
                // Pointer entry ends the scroll under way: it completes, and five more frames
                // leave the content where it stopped.
                view.OnPointerEnter(null);
                Assert.True(second.IsCompleted);
                var stopped = rect.content.anchoredPosition.y;
                host.RunFrames(5);
                Assert.Equal(stopped, rect.content.anchoredPosition.y);
                // The stop lies strictly inside the first page, between 1 and 299.
                Assert.InRange(stopped, 1f, 299f);

                // Across, over content anchored at its left edge: the content moves left to page and centre.
                var wide = new GameObject("Wide", typeof(RectTransform), typeof(ScrollRect), typeof(UIScrollView));
                wide.transform.SetParent(canvas.transform, false);
                ((RectTransform)wide.transform).sizeDelta = new Vector2(300, 100);
                var across = wide.GetComponent<ScrollRect>();
                across.vertical = false;
                across.content = Ui<RectTransform>("Row", wide.transform);
                across.content.anchorMin = across.content.anchorMax = across.content.pivot = new Vector2(0, 0.5f);
                across.content.sizeDelta = new Vector2(1000, 100);
                var cells = new UITransform[10];
                for (var i = 0; i < cells.Length; i++)
                {
                    cells[i] = Ui<UITransform>("Cell" + i, across.content);
                    var cell = (RectTransform)cells[i].transform;
                    cell.anchorMin = cell.anchorMax = new Vector2(0, 0.5f);
                    cell.anchoredPosition = new Vector2(100 * i + 50, 0);
                }
                var pager = wide.GetComponent<UIScrollView>();
                // The same steps as the vertical view, with the content moving left: pages of 300
                // up to the 700 limit, back to 400, cell 5 centred at -400 and cell 0 clamped to
                // 0.
                Assert.Equal(new[] { -300f, -600f, -700f, -400f, -400f, 0f },
                    Run(host, across, pager.ScrollNext, pager.ScrollNext, pager.ScrollNext, pager.ScrollPrevious, () => pager.ScrollTo(cells[5]), () => pager.ScrollTo(cells[0])));
            }
        }
    }
}
