/*
 * Drives the project's UI wrappers inside a booted GameHost and checks the results: transform
 * placement, parenting, recolouring, cloning and destruction; pointer clicks and drags;
 * drag-and-drop; Zenject contexts built by GameObjectContextAutoInstaller; and the mesh a
 * UILineRenderer builds. Make and MakeLine build the objects, and Move feeds the mouse through the
 * Input System. Queued input and Unity's deferred Destroy only take effect once the host runs a
 * frame, so most steps are followed by RunFrames(1). Each test disposes its own host through
 * using.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Common.Localization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class UITransformTests : BootTest
    {
        /// <summary>
        /// The component types go to the GameObject constructor, so RectTransform and UITransform
        /// exist before any extras such as Image or Recolor are added. A null parent leaves the
        /// object at the scene root, because parent?.transform is then null. Passing false to
        /// SetParent keeps the local values rather than the world position.
        /// </summary>
        private static UITransform Make(string name, Component parent, params System.Type[] extra)
        {
            var types = new List<System.Type> { typeof(RectTransform), typeof(UITransform) };
            types.AddRange(extra);
            var made = new GameObject(name, types.ToArray()).GetComponent<UITransform>();
            made.transform.SetParent(parent?.transform, false);
            return made;
        }

        /// <summary>
        /// The position event is queued before the button event, so a press lands at the new
        /// position once RunFrames(1) processes both. A value of 1 presses the button and 0
        /// releases it. With no button the call only moves the pointer.
        /// </summary>
        private static void Move(GameHost host, Vector2 position, InputControl button = null, float value = 0f)
        {
            InputSystem.QueueDeltaStateEvent(Mouse.current.position, position);
            if (button != null)
            {
                InputSystem.QueueDeltaStateEvent(button, value);
            }
            host.RunFrames(1);
        }

        /// <summary>
        /// Reads the shader property that Recolor sets on the Image's material, so index 1 reads
        /// "_Color1Out" and index 2 reads "_Color2Out".
        /// </summary>
        private static Color Out(Component recolored, int index) =>
            recolored.GetComponent<Image>().material.GetColor("_Color" + index + "Out");

        [Fact]
        public void Transforms_PlaceParentOrderCloneRecolourAndDestroy()
        {
            using (var host = new GameHost())
            {
                var canvas = Make("Canvas", null, typeof(Canvas));
                var panel = Make("Panel", canvas, typeof(CanvasGroup));
                var a = Make("A", canvas, typeof(Image), typeof(Recolor));
                var b = Make("B", canvas, typeof(Image), typeof(Recolor));
                // One reparent goes through UITransform.Parent and the other through the
                // ITransform interface, so both routes are covered.
                b.Parent = panel;
                ((ITransform)a).Parent = panel;
                // A joined the panel after B and would sit at index 1, so MakeFirstSibling is what
                // gives the order A, B.
                a.MakeFirstSibling();
                Assert.Equal(new[] { a.transform, b.transform }, new[] { panel.transform.GetChild(0), panel.transform.GetChild(1) });
                Assert.Same(panel, b.Parent);
                Assert.Equal(2, panel.ChildCount);

                panel.AnchorMin = Vector2.zero;
                panel.AnchorMax = Vector2.one;
                panel.OffsetMin = new Vector2(10, 20);
                panel.SetRight(30);
                panel.SetTop(0);
                // With stretched anchors, SetRight(30) makes offsetMax.x -30 and SetTop(0) makes
                // offsetMax.y 0, so sizeDelta = offsetMax - offsetMin = (-30 - 10, 0 - 20) = (-40,
                // -20).
                Assert.Equal(new Vector2(-40, -20), panel.SizeDelta);
                a.Size = new Vector2(200, 100);
                a.Pivot = Vector2.zero;
                a.AnchoredPosition = new Vector2(5, 5);
                // Rectangle starts at the pivot, which is zero here, so the anchored position of
                // (5, 5) does not move it.
                Assert.Equal(new Rect(0, 0, 200, 100), a.Rectangle);
                Assert.Equal(new Vector3(200, 100, 0), ((ITransform)a).Size);
                panel.Alpha = 0.5f;
                a.Alpha = 0.5f;
                // Only the panel has a CanvasGroup, and the assertion expects A to read back 1
                // after its set.
                Assert.Equal((0.5f, 1f), (panel.Alpha, a.Alpha));

                panel.Recolor(Color.red, Color.green, Color.blue);
                a.Recolor(new ColorCollection { Primary = Color.black }, false);
                // Recolouring the panel reaches both children, giving red as colour 1 and green as
                // colour 2. A's later Recolor then replaces its colour 1 with black.
                Assert.Equal((Color.black, Color.red, Color.green), (Out(a, 1), Out(b, 1), Out(b, 2)));

                // The clone copies both children and is placed under the canvas, and Unity names
                // it by appending "(Clone)".
                var clone = panel.Instantiate(canvas);
                Assert.Equal(("Panel(Clone)", 2), (clone.Name, clone.ChildCount));
                Assert.Same(canvas.transform, clone.MonoTransform.parent);

                var destroyed = new List<string>();
                a.OnWasDestroyed = () => destroyed.Add(a.Name);
                b.OnWasDestroyed = () => destroyed.Add(b.Name);
                b.Active = false;
                // With true, the inactive B survives, so only A's callback fires and one child is
                // left.
                panel.DestroyAllChildren(true);
                // Destroy is deferred to the end of the frame, so the callbacks and the child
                // count change only after this frame.
                host.RunFrames(1);
                Assert.Equal(new[] { "A" }, destroyed);
                Assert.Equal(1, panel.ChildCount);
                // A destroyed wrapper still answers, with the name "destroyed" and a zero
                // position.
                Assert.Equal(("destroyed", Vector3.zero), (a.Name, a.Position));
                // Without the flag the inactive B is removed as well.
                panel.DestroyAllChildren();
                host.RunFrames(1);
                Assert.Equal(0, panel.ChildCount);

                // A text's local rotation is its own, under a turned panel.
                var text = (UITextMesh)host.Resolve<UITextMeshFactory>().Create();
                text.transform.SetParent(panel.transform, false);
                panel.transform.rotation = Quaternion.Euler(0, 0, 90);
                text.LocalRotation = Quaternion.Euler(0, 0, 30);
                // The panel's 90-degree turn does not leak into the local angle, which is compared
                // to three decimal places.
                Assert.Equal(30f, text.transform.localEulerAngles.z, 3);
                Assert.Equal(30f, text.LocalRotation.eulerAngles.z, 3);
            }
        }

        [Fact]
        public void Transforms_StretchedSizeClampPlainTransformsClonesAndSelfDestroy()
        {
            using (var host = new GameHost())
            {
                var canvas = Make("Canvas", null, typeof(Canvas));
                var box = Make("Box", canvas);
                // Make leaves Unity's default centred anchors, so the sizeDelta is the full 400 x
                // 200 size.
                box.SizeDelta = new Vector2(400, 200);
                var fill = Make("Fill", box);
                fill.AnchorMin = Vector2.zero;
                fill.AnchorMax = Vector2.one;
                fill.SizeDelta = Vector2.zero;
                // Stretched with no size of its own: the laid-out size.
                Assert.Equal(new Vector2(400, 200), fill.Size);
                box.Position = new Vector3(2000, -10, 0);
                box.ClampToScreen();
                // Traced for a centred 400 x 200 box on the 1920 x 1080 screen these tests aim at:
                // x 2000 is pulled back to 1920 - 200 = 1720, and y -10 is lifted to 0 + 100 =
                // 100.
                Assert.Equal(new Vector3(1720, 100, 0), box.Position);

                // Plain transforms: the size is the scale, which a new parent sets back to one.
                var plain = new GameObject("Plain").AddComponent<UnityTransform>();
                var child = new GameObject("Child").AddComponent<UnityTransform>();
                // On a plain UnityTransform, writing Size writes the scale.
                child.Size = new Vector3(2, 2, 2);
                Assert.Equal(new Vector3(2, 2, 2), child.Scale);
                child.Parent = plain;
                Assert.Equal((Vector3.one, 1), (child.Size, plain.ChildCount));
                Assert.Same(plain, child.Parent);

                box.SetTooltip("Head", "Body");
                // With no parent given, the copy stays at the root. It keeps the tooltip body and
                // its one child, Fill.
                var copy = (UITransform)box.Instantiate();
                Assert.Null(copy.MonoTransform.parent);
                Assert.Equal(("Body", 1), (copy.Tooltip.Text, copy.ChildCount));
                // Setting Parent to null detaches Fill from the box.
                fill.Parent = null;
                Assert.Null(fill.MonoTransform.parent);
                var destroyed = 0;
                copy.OnWasDestroyed = () => destroyed++;
                // The callback fires once, after the frame runs, and the destroyed copy then reads
                // as inactive.
                copy.Destroy();
                host.RunFrames(1);
                Assert.Equal(1, destroyed);
                Assert.False(copy.Active);
            }
        }

        [Fact]
        public void Pointer_ReportsClicksAndDragsInsideAndOutsideAndRightClicks()
        {
            using (var host = new GameHost())
            {
                // The GraphicRaycaster lets the canvas's graphics receive pointer events.
                var canvas = Make("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
                // The target is centred at (960, 540) and 200 x 100 in size, so it spans x 860 to
                // 1060 and y 490 to 590. A point reports as ((x - 860) / 200, (y - 490) / 100), so
                // (910, 515) gives (0.25, 0.25).
                var target = Make("Target", canvas, typeof(Image));
                target.Size = new Vector2(200, 100);
                var log = new List<string>();
                target.OnClickedInside = p => log.Add("click " + p);
                target.OnDraggedInside = p => log.Add("drag " + p);
                target.OnDraggedOutside = () => log.Add("outside");
                target.OnRightClickedInside = p => log.Add("right " + p);
                target.OnClickedOutside = () => log.Add("clicked outside");
                // An Image defaults to 100 x 100, so this button covers (560, 540) and lies clear
                // of the target.
                var other = new GameObject("Other", typeof(RectTransform), typeof(Image), typeof(Button));
                other.transform.SetParent(canvas.transform, false);
                ((RectTransform)other.transform).anchoredPosition = new Vector2(-400, 0);
                var mouse = Mouse.current;

                Move(host, new Vector2(910, 515), mouse.leftButton, 1f);
                // Moving with the button held to the centre reports the drag at (0.50, 0.50).
                Move(host, new Vector2(960, 540));
                // x 1200 lies past the right edge at 1060, which logs "outside".
                Move(host, new Vector2(1200, 540));
                // Release adds no entry of its own.
                Move(host, new Vector2(910, 515), mouse.leftButton, 0f);
                Move(host, new Vector2(910, 515), mouse.rightButton, 1f);
                Move(host, new Vector2(910, 515), mouse.rightButton, 0f);
                // A press on another, selected object is a click outside, and no click inside.
                target.OnDraggedOutside = null;
                Move(host, new Vector2(560, 540), mouse.leftButton, 1f);
                Move(host, new Vector2(560, 540), mouse.leftButton, 0f);
                Assert.Equal(new[] { "click (0.25, 0.25)", "drag (0.50, 0.50)", "outside", "right (0.25, 0.25)", "clicked outside" }, log);
                // Puts the mouse back at the origin, queued without running a frame.
                InputSystem.QueueDeltaStateEvent(mouse.position, Vector2.zero);
            }
        }

        [Fact]
        public void Pointer_DragAndDropGoesThroughUIDraggable()
        {
            using (var host = new GameHost())
            {
                var canvas = Make("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
                var item = Make("Item", canvas, typeof(Image));
                var slot = Make("Slot", canvas, typeof(Image));
                // The slot is 300 units right of the centre, at screen x 1260, and the item stays
                // at the centre.
                slot.AnchoredPosition = new Vector2(300, 0);
                var log = new List<string>();
                foreach (var t in new[] { item, slot })
                {
                    t.DraggingEnabled = true;
                    // Enabling twice must not add a second UIDraggable, as the next assertion
                    // checks.
                    t.DraggingEnabled = true;
                    t.OnDragged = d => log.Add("drag " + d.Name);
                    t.OnDropped = d => log.Add("drop " + d.Name);
                }
                Assert.Single(item.GetComponents<UIDraggable>());
                Move(host, new Vector2(960, 540), Mouse.current.leftButton, 1f);
                Move(host, new Vector2(1260, 540));
                Move(host, new Vector2(1260, 540), Mouse.current.leftButton, 0f);
                // The drag is logged as Item, and the drop names the object under the release
                // point.
                Assert.Equal(new[] { "drag Item", "drop Slot" }, log);
                // Let go over itself: one drop.
                Move(host, new Vector2(960, 540), Mouse.current.leftButton, 1f);
                Move(host, new Vector2(980, 540));
                Move(host, new Vector2(980, 540), Mouse.current.leftButton, 0f);
                Assert.Equal(new[] { "drag Item", "drop Slot", "drag Item", "drop Item" }, log);

                // Turning dragging off removes the component, which is checked after the next
                // frame.
                item.DraggingEnabled = false;
                Move(host, Vector2.zero);
                Assert.Null(item.GetComponent<UIDraggable>());
            }
        }

        [Fact]
        public void Pointer_RightDragsOutsideApartAndDragsInsideOnlyFromPressesInsideOnAScaledCanvas()
        {
            using (var host = new GameHost())
            {
                var canvas = Make("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
                // A scale factor of 2 doubles the target's 200 x 100 to 400 x 200 pixels, so it
                // spans x 760 to 1160 and y 440 to 640. (860, 490) then maps to (100 / 400, 50 /
                // 200) = (0.25, 0.25).
                canvas.GetComponent<Canvas>().scaleFactor = 2;
                var target = Make("Target", canvas, typeof(Image));
                target.Size = new Vector2(200, 100);
                var log = new List<string>();
                target.OnRightClickedInside = p => log.Add("right " + p);
                target.OnDraggedInside = p => log.Add("drag " + p);
                target.OnRightDraggedOutside = () => log.Add("right outside");
                var mouse = Mouse.current;
                Move(host, new Vector2(860, 490), mouse.rightButton, 1f);
                // Holding the right button and moving to x 1500, outside the doubled rect, logs
                // the right drag outside.
                Move(host, new Vector2(1500, 540));
                Assert.False(target.IsPointerInsideRect());
                Move(host, new Vector2(1500, 540), mouse.rightButton, 0f);
                // This press starts outside the rect, so moving into it at the centre logs no drag
                // inside, even though the pointer is then inside.
                Move(host, new Vector2(100, 100), mouse.leftButton, 1f);
                Move(host, new Vector2(960, 540));
                Assert.True(target.IsPointerInsideRect());
                Move(host, Vector2.zero, mouse.leftButton, 0f);
                Assert.Equal(new[] { "right (0.25, 0.25)", "right outside" }, log);
            }
        }

        /// <summary>
        /// Dispose only sets a flag, so the tests can see whether a context disposed its Greeting.
        /// </summary>
        private class Greeting : System.IDisposable
        {
            public string Text = "hello";
            public bool Disposed;
            public void Dispose() => Disposed = true;
        }

        private class GreetingInstaller : MonoInstaller
        {
            /// <summary>
            /// BindInterfacesAndSelfTo also binds IDisposable, so Zenject disposes the single
            /// Greeting when its context is torn down.
            /// </summary>
            public override void InstallBindings() => Container.BindInterfacesAndSelfTo<Greeting>().AsSingle();
        }

        private class Farewell
        {
        }

        private class FarewellInstaller : MonoInstaller
        {
            /// <summary>
            /// Used only on an inactive object, to show that such an installer is not run.
            /// </summary>
            public override void InstallBindings() => Container.Bind<Farewell>().AsSingle();
        }

        private class Reader : MonoBehaviour
        {
            [Inject] public Greeting Greeting;
            [Inject] private ILocalizationHandler _localization;
            /// <summary>
            /// InjectOptional leaves the field null when there is no binding, which Start prints as
            /// False.
            /// </summary>
            [InjectOptional] private Farewell _farewell;
            public string Seen;

            /// <summary>
            /// Start runs after injection, so the text reads "hello", then the localized
            /// "Common/Yes", then whether Farewell was bound.
            /// </summary>
            private void Start() => Seen = $"{Greeting.Text} {_localization.GetText("Common/Yes")} {_farewell != null}";
        }

        [Fact]
        public void ContextInstaller_RunsTheInstallersBelowInAwakeBeforeStart()
        {
            using (var host = new GameHost())
            {
                var root = new GameObject("Context");
                // The root stays inactive until the children are in place, so the auto installer
                // wakes up with the whole tree present.
                root.SetActive(false);
                root.AddComponent<GameObjectContextAutoInstaller>();
                var installers = new GameObject("Installers", typeof(GreetingInstaller));
                installers.transform.SetParent(root.transform);
                // An installer left on an inactive object is not run.
                var off = new GameObject("Off", typeof(FarewellInstaller));
                off.SetActive(false);
                off.transform.SetParent(root.transform);
                var reader = new GameObject("Reader", typeof(Reader)).GetComponent<Reader>();
                // The Reader sits two levels below the context root and is still injected.
                reader.transform.SetParent(installers.transform);
                // Activation runs the auto installer's Awake, which installs and injects before
                // the Reader's Start in the frame that follows.
                root.SetActive(true);
                host.RunFrames(1);
                Assert.Equal("hello Yes False", reader.Seen);
            }
        }

        [Fact]
        public void ContextInstaller_EachCopyOfAPrefabGetsItsOwnContextDisposedWithIt()
        {
            using (var host = new GameHost())
            {
                var prefab = new GameObject("Prefab");
                // The inactive prefab makes each copy start inactive, so each copy builds its own
                // context when activated.
                prefab.SetActive(false);
                prefab.AddComponent<GameObjectContextAutoInstaller>();
                prefab.AddComponent<GreetingInstaller>();
                prefab.AddComponent<Reader>();
                var first = Object.Instantiate(prefab);
                var second = Object.Instantiate(prefab);
                first.SetActive(true);
                second.SetActive(true);
                host.RunFrames(1);
                var greeting = first.GetComponent<Reader>().Greeting;
                // AsSingle is per context, so each copy holds a separate Greeting.
                Assert.NotSame(greeting, second.GetComponent<Reader>().Greeting);
                Assert.Equal("hello Yes False", second.GetComponent<Reader>().Seen);

                Object.Destroy(first);
                host.RunFrames(1);
                // Destroying the first copy disposes only its own Greeting.
                Assert.True(greeting.Disposed);
                Assert.False(second.GetComponent<Reader>().Greeting.Disposed);
            }
        }

        /// <summary>
        /// Subclasses the line renderer to reach the protected OnPopulateMesh.
        /// </summary>
        private class Line : UILineRenderer
        {
            public List<UIVertex> Mesh()
            {
                var mesh = new VertexHelper();
                OnPopulateMesh(mesh);
                // Each quad has 4 vertices and 6 indices, so the index count must be vertices * 6
                // / 4.
                Assert.Equal(mesh.currentVertCount * 6 / 4, mesh.currentIndexCount);
                // VertexHelper keeps its vertices private, so they are read from the m_Vertices
                // field through reflection.
                return (List<UIVertex>)typeof(VertexHelper).GetField("m_Vertices", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mesh);
            }
        }

        /// <summary>
        /// Points are scaled to the 200 x 100 rect, so Vector2.right ends at (200, 0) once the
        /// pivot is at zero.
        /// </summary>
        private static Line MakeLine(params Vector2[] points)
        {
            var canvas = Make("Canvas", null, typeof(Canvas));
            var line = new GameObject("Line", typeof(RectTransform), typeof(Line)).GetComponent<Line>();
            line.transform.SetParent(canvas.transform, false);
            line.rectTransform.sizeDelta = new Vector2(200, 100);
            line.Points = points;
            return line;
        }

        [Fact]
        public void Line_BuildsOneQuadPerSegment()
        {
            using (var host = new GameHost())
            {
                var line = MakeLine(Vector2.zero, Vector2.right, Vector2.one);
                host.RunFrames(1);
                // Three points with the line closed make three segments of 4 vertices each, so 12
                // vertices; this shows Closed defaults to true.
                Assert.Equal(12, line.Mesh().Count);
                line.Closed = false;
                // Open, the same points make two segments, so 8 vertices.
                Assert.Equal(8, line.Mesh().Count);
                // One point draws nothing.
                line.Points = new[] { Vector2.one };
                Assert.Empty(line.Mesh());
            }
        }

        [Fact]
        public void Line_QuadsSpanTheThicknessAroundEachSegmentInTheRect()
        {
            using (var host = new GameHost())
            {
                var line = MakeLine(Vector2.zero, Vector2.right);
                line.rectTransform.pivot = Vector2.zero;
                // A thickness of 4 places the quad 2 units either side of the segment, at y -2 and
                // y 2.
                line.LineThickness = 4;
                line.color = Color.red;
                host.RunFrames(1);
                var mesh = line.Mesh();
                // Closed with two points: the same segment back again.
                Assert.Equal(new Vector3[] { new(0, -2), new(0, 2), new(200, 2), new(200, -2), new(200, 2), new(200, -2), new(0, -2), new(0, 2) },
                    mesh.Select(v => v.position));
                // Every vertex carries the graphic's colour as a Color32.
                Assert.All(mesh, v => Assert.Equal((Color32)Color.red, v.color));
            }
        }
    }
}
