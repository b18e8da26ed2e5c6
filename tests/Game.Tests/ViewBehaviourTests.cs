/*
 * Tests view-side MonoBehaviours inside a booted GameHost, building small GameObject trees in code
 * and moving time forward with RunFrames. Helpers create parented children, add a component whose
 * serialized fields come from single-quoted JSON, set private fields by reflection, and read a
 * renderer's MaterialPropertyBlock. Most tests build under an inactive root and switch it on only
 * once everything is configured, so Awake and OnEnable see the configured values. The cases cover
 * outline layers and colours, team colour nodes, motion, sorting, fading, recolouring, camera and
 * frame-rate behaviours, and Recolor's warnings.
 */
using System;
using System.Reflection;
using Cinemachine;
using Fennelia.Selection;
using Host;
using SongsOfConquest;
using SongsOfConquest.Client.MapEntities;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Client.View.Misc;
using SongsOfConquest.Client.View.Sprites;
using SongsOfConquest.Utilities;
using UnityEngine;
using Image = UnityEngine.UI.Image;
using Xunit;

namespace Game.Tests
{
    public class ViewBehaviourTests : BootTest
    {
        /// <summary>
        /// Passing false to SetParent keeps the child's local position, rotation and scale as
        /// created instead of keeping its world placement. The parts are the component types the
        /// object is created with.
        /// </summary>
        private static GameObject Child(GameObject parent, string name, params Type[] parts)
        {
            var child = new GameObject(name, parts);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Writes a private instance field declared on T and returns the target, so the call can
        /// wrap an Add. The name must match exactly: GetField returns null otherwise, and SetValue
        /// then throws.
        /// </summary>
        private static T Set<T>(T target, string field, object value)
        {
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
            return target;
        }

        /// <summary>
        /// The child is named after T. Single quotes in the JSON are swapped for double quotes so
        /// it can be written inline, and a null json becomes "{}", which keeps every serialized
        /// default. On an inactive parent this overwrite happens before the component's Awake runs.
        /// </summary>
        private static T Add<T>(GameObject parent, string json = null, params Type[] parts) where T : Component
        {
            var component = Child(parent, typeof(T).Name, parts).AddComponent<T>();
            JsonUtility.FromJsonOverwrite(json?.Replace('\'', '"') ?? "{}", component);
            return component;
        }

        /// <summary>
        /// Copies the renderer's current property block so tests can read the per-renderer values
        /// that outline and colour code set. The object must have a Renderer.
        /// </summary>
        private static MaterialPropertyBlock Block(GameObject go)
        {
            var block = new MaterialPropertyBlock();
            go.GetComponent<Renderer>().GetPropertyBlock(block);
            return block;
        }

        [Fact]
        public void Outlines_MoveRenderersToTheSelectedLayerWithTheColourAndBack()
        {
            using (var host = new GameHost())
            {
                var unit = new GameObject("Unit");
                unit.transform.position = new Vector3(1f, 2f, 0f);
                var body = Child(unit, "Body", typeof(SpriteRenderer));
                var weapon = Child(body, "Weapon", typeof(SpriteRenderer));
                var shadow = Child(unit, "Shadow", typeof(SpriteRenderer), typeof(SelectableIgnoreBehavior));
                var empty = Child(unit, "Empty");

                OutlineHelper.SetOutline(unit.transform, Color.red);

                // Body and the nested weapon move to the selected layer. The shadow is skipped
                // because of SelectableIgnoreBehavior, and Empty has no renderer to move.
                Assert.Equal(new[] { Selectable.SelectedLayer, Selectable.SelectedLayer, 0, 0 },
                    new[] { body.layer, weapon.layer, shadow.layer, empty.layer });
                Assert.Equal(Color.red, Block(weapon).GetColor("_OutlineColor"));
                // 2 is the y the unit was placed at.
                Assert.Equal(2f, Block(weapon).GetFloat("_OutlineWorldY"));
                Assert.Null(shadow.GetComponent<OutlineColorHelper>());

                OutlineHelper.ClearOutline(unit.transform);
                Assert.Equal(0, body.layer + weapon.layer);
                Assert.Equal(Color.clear, Block(body).GetColor("_OutlineColor"));
                // Assert.Throws needs the exact type, so a null root must raise plain Exception
                // and not a subclass.
                Assert.Throws<Exception>(() => OutlineHelper.SetOutline(null, Color.red));

                var provider = (OutlineUpdaterProvider)host.Resolve<IOutlineUpdaterProvider>();
                provider.OutlineThickness = 3f;
                // The thickness reaches the global shader value only after a frame has run.
                host.RunFrames(1);
                Assert.Equal(3f, Shader.GetGlobalFloat("_SelectionOutlineThickness"));

                // Set takes offset, sprite colour and outline colour in that order, as the three
                // reads below show.
                body.AddComponent<SpriteOutline>().Set(2, Color.white, Color.blue);
                Assert.Equal(2f, Block(body).GetFloat("_OutlineOffSet"));
                Assert.Equal(Color.blue, Block(body).GetColor("_OutlineColor"));
                Assert.Equal(Color.white, Block(body).GetColor("_SpriteColor"));
                // The outline's own height stays in the block.
                Assert.Equal(2f, Block(body).GetFloat("_OutlineWorldY"));
            }
        }

        [Fact]
        public void Outlines_SkipOtherLayersReachSleepersAndFollowTheSwitch()
        {
            using (new GameHost())
            {
                var unit = new GameObject("Unit");
                var label = Child(unit, "Label", typeof(SpriteRenderer));
                label.layer = LayerMask.NameToLayer("UI");
                var body = Child(unit, "Body", typeof(SpriteRenderer));
                var deep = Child(Child(Child(unit, "A"), "B"), "Deep", typeof(SpriteRenderer));
                var sleeper = Child(unit, "Sleeper");
                sleeper.SetActive(false);
                sleeper.AddComponent<SpriteRenderer>();

                OutlineHelper.SetOutline(unit.transform, Color.green);
                // The renderer on the UI layer is neither moved nor given a colour helper, while
                // the one three levels down is moved.
                Assert.Equal(LayerMask.NameToLayer("UI"), label.layer);
                Assert.Null(label.GetComponent<OutlineColorHelper>());
                Assert.Equal(Selectable.SelectedLayer, deep.layer);
                // The inactive renderer gets nothing yet. Its colour arrives when it is switched
                // on, so a part hidden at outline time still shows the outline once it appears.
                Assert.True(Block(sleeper).isEmpty);
                sleeper.SetActive(true);
                Assert.Equal(Color.green, Block(sleeper).GetColor("_OutlineColor"));

                // Switched off: nothing new is outlined, but what is outlined still changes and clears.
                OutlineHelper.EnableOutlines = false;
                var fresh = Child(unit, "Fresh", typeof(SpriteRenderer));
                OutlineHelper.SetOutline(unit.transform, Color.red);
                Assert.Equal(0, fresh.layer);
                Assert.Equal(Color.red, Block(body).GetColor("_OutlineColor"));
                OutlineHelper.ClearOutline(unit.transform);
                Assert.Equal(0, body.layer);

                // A sprite outline on an object without a renderer does nothing.
                new GameObject("Bare").AddComponent<SpriteOutline>().Set(1, Color.white, Color.red);
            }
        }

        [Fact]
        public void TeamColours_ReachEverySpriteAndImageNode()
        {
            using (var host = new GameHost())
            {
                var banner = host.Resolve<UITransformFactory>().Create();
                // Adding TeamColorNode brings a SpriteRenderer with it, and TeamColorUINode brings
                // an Image, which is what the GetComponent calls rely on.
                var flag = Child(banner.MonoTransform.gameObject, "Flag", typeof(TeamColorNode)).GetComponent<SpriteRenderer>();
                var neutral = Child(banner.MonoTransform.gameObject, "Neutral", typeof(TeamColorNode));
                // With this private flag set, this node stays enabled and white at index -1 while
                // the other two are hidden.
                Set(neutral.GetComponent<TeamColorNode>(), "_retainNeutralColor", true);
                var icon = Child(banner.MonoTransform.gameObject, "Icon", typeof(TeamColorUINode)).GetComponent<Image>();
                icon.color = new Color(1f, 1f, 1f, 0.5f);

                banner.SetTeamColorIndex(3);
                Assert.Equal(new Color(0.22f, 0.22f, 0.22f), flag.color);
                // 0.2022 is 3/15 + 0.0022, the same form the next test checks with 16. The image
                // keeps its 0.5 alpha instead of having it overwritten.
                Assert.Equal(0.2022f, icon.color.r, 4);
                Assert.Equal(0.5f, icon.color.a);

                banner.SetTeamColorIndex(-1);
                Assert.False(flag.enabled);
                Assert.False(icon.enabled);
                Assert.True(neutral.GetComponent<SpriteRenderer>().enabled);
                Assert.Equal(Color.white, neutral.GetComponent<SpriteRenderer>().color);

                // Index 15 switches the hidden nodes back on and turns the sprite node white.
                banner.SetTeamColorIndex(15);
                Assert.True(flag.enabled && icon.enabled);
                Assert.Equal(Color.white, flag.color);
            }
        }

        [Fact]
        public void TeamColours_StopAtTheFirstSpriteNodeGivenAnIndexPastTheTable()
        {
            using (var host = new GameHost())
            {
                var banner = host.Resolve<UITransformFactory>().Create();
                var icon = Child(banner.MonoTransform.gameObject, "Icon", typeof(TeamColorUINode)).GetComponent<Image>();
                var flag = Child(banner.MonoTransform.gameObject, "Flag", typeof(TeamColorNode)).GetComponent<SpriteRenderer>();
                var later = Child(banner.MonoTransform.gameObject, "Later", typeof(TeamColorNode)).GetComponent<SpriteRenderer>();

                // Nodes are handled in child order. The icon comes first and is already coloured
                // with 16/15 + 0.0022 when the sprite node throws, and both sprite renderers keep
                // their white.
                Assert.Throws<NotImplementedException>(() => banner.SetTeamColorIndex(16));
                Assert.Equal(16f / 15f + 0.0022f, icon.color.r, 4);
                Assert.Equal(Color.white, flag.color);
                Assert.Equal(Color.white, later.color);
            }
        }

        [Fact]
        public void SmallBehaviours_MoveAndTurnOverTheFrames()
        {
            using (var host = new GameHost())
            {
                var world = new GameObject("World");
                world.SetActive(false);
                // 90° at speed 1 gives 45° after 30 frames and 90° after 60. That puts each frame
                // at 1/60 s, which the other timings here match.
                var spinner = Add<RotateObject>(world, "{'_rotation':{'z':90},'_speed':1}");
                var stepper = Add<RotateObjectStep>(world, "{'_rotation':{'z':1}}");
                // At 3 units/s between x 0 and 2, the slider is at 1.5 after 0.5 s. After 1 s it
                // has reached 2 and come back 1 unit, to x 1.
                var slider = Add<LoopingMoveRectTransform>(world, "{'_startPos':{'x':0,'y':0},'_endPos':{'x':2,'y':0},'_speed':3}",
                    typeof(RectTransform));
                var decals = new[] { Add<DecalRotator>(world), Add<DecalRotator>(world), Add<DecalRotator>(world) };
                var leader = Child(world, "Leader");
                var follower = Add<SmoothFollowParent>(leader, "{'step':1.2}");
                var arrow = Child(world, "Arrow");
                // _projectile is pointed at the parent arrow, which is the object destroyed on
                // arrival, so arrow reads as null at the end.
                var projectile = Set(Add<Projectile>(arrow, "{'_speed':6,'_arcHeight':1}"), "_projectile", arrow);
                var arrived = 0;
                projectile.OnReachedDestination = () => arrived++;
                world.SetActive(true);

                host.RunFrames(1);
                leader.transform.position = new Vector3(4f, 0f, 0f);
                // 3 units at speed 6 take 0.5 s, or 30 frames. After 15 frames the shot is
                // mid-flight above half its 1-unit arc, and within the 44 frames that follow it
                // lands and calls OnReachedDestination exactly once.
                projectile.StartProjectile(new Vector3(3f, 0f, 0f));
                host.RunFrames(15);
                Assert.True(projectile.transform.position.y > 0.5f);
                host.RunFrames(14);

                Assert.Equal(45f, spinner.transform.eulerAngles.z, 2);
                Assert.Equal(1.5f, slider.GetComponent<RectTransform>().anchoredPosition.x, 3);
                // With step 1.2 the follower is part way toward x 4 after 29 frames and on it
                // after 59.
                Assert.InRange(follower.transform.position.x, 1.5f, 2.5f);
                // The stepped rotation lands only on multiples of 22.5°. After 60 frames it is
                // between 157° and 203°.
                Assert.Equal(0f, stepper.transform.eulerAngles.z % 22.5f, 3);
                host.RunFrames(30);

                Assert.Equal(90f, spinner.transform.eulerAngles.z, 2);
                Assert.Equal(1f, slider.GetComponent<RectTransform>().anchoredPosition.x, 3);
                Assert.Equal(4f, follower.transform.position.x, 3);
                Assert.Equal(0f, stepper.transform.eulerAngles.z % 22.5f, 3);
                Assert.InRange(stepper.transform.eulerAngles.z, 157f, 203f);
                // Every decal faces straight down, yet the first two differ, so each has its own
                // turn about that downward axis.
                Assert.All(decals, d => Assert.True(d.transform.rotation * Vector3.forward == Vector3.down));
                Assert.NotEqual(decals[0].transform.rotation, decals[1].transform.rotation);
                Assert.Equal(1, arrived);
                Assert.True(arrow == null);
            }
        }

        [Fact]
        public void SmallBehaviours_SortFadeAndRecolour()
        {
            SpriteRenderer sprite;
            using (var host = new GameHost())
            {
                var world = new GameObject("World");
                world.SetActive(false);
                var list = Child(world, "List");
                Child(list, "A");
                // Although it is added after child A, SetAsFirstSibling moves its own object to
                // index 0.
                var first = Add<SetAsFirstSibling>(list);
                var sorter = Add<SiblingSorter>(world);
                var low = Child(sorter.gameObject, "Low");
                // The sorter puts higher y first: High (y 3) before Low (y 0). Once Low moves to y
                // 4, it comes first.
                var high = Child(sorter.gameObject, "High");
                high.transform.localPosition = new Vector3(0f, 3f, 0f);
                var source = Child(world, "Source", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                source.sortingOrder = 5;
                // Order 7 is the source's 5 plus the offset of 2.
                var copy = Set(Add<CopySort>(world, "{'_offset':2}", typeof(SpriteRenderer)), "_toCopyFrom", source);
                var sprites = new[] { Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero), Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) };
                // No renderer given: each setter takes its own.
                var randoms = new[] { Add<RandomSpriteSetter>(world, null, typeof(SpriteRenderer)), Add<RandomSpriteSetter>(world, null, typeof(SpriteRenderer)) };
                foreach (var random in randoms)
                {
                    Set(random, "_sprites", new System.Collections.Generic.List<Sprite>(sprites));
                }
                // After 15 frames (0.25 s) the 0.5 s fade is halfway, at alpha 0.5, and the 0.2 s
                // fade has already reached 0. Sixteen more frames end the long fade, which
                // destroys its object, while the short fade has no destroy flag and stays.
                var fading = Add<SpriteFader>(world, "{'_duration':0.5,'_destroyWhenComplete':true}", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                var faded = Add<SpriteFader>(world, "{'_duration':0.2}", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                world.SetActive(true);
                host.RunFrames(15);

                Assert.Equal(0, first.transform.GetSiblingIndex());
                Assert.Equal(new[] { high.transform, low.transform }, new[] { sorter.transform.GetChild(0), sorter.transform.GetChild(1) });
                Assert.Equal(7, copy.GetComponent<SpriteRenderer>().sortingOrder);
                Assert.All(randoms, r => Assert.Contains(r.GetComponent<SpriteRenderer>().sprite, sprites));
                Assert.Equal(0.5f, fading.color.a, 3);
                Assert.True(faded.color.a <= 0f);
                low.transform.localPosition = new Vector3(0f, 4f, 0f);
                host.RunFrames(16);

                Assert.Equal(low.transform, sorter.transform.GetChild(0));
                Assert.True(fading == null);
                Assert.True(faded != null);

                var banner = host.Resolve<UITransformFactory>().Create();
                var parts = Child(banner.MonoTransform.gameObject, "Parts");
                // Parts stays inactive until the definition is set, so the first recolour uses its
                // colours, with Dark feeding _Color3Out.
                parts.SetActive(false);
                var definition = ScriptableObject.CreateInstance<ColorCollectionDefinition>();
                definition.Collection = new ColorCollection { Primary = Color.red, Complementary = Color.green, Dark = Color.blue };
                sprite = Set(Add<Recolor>(parts, null, typeof(SpriteRenderer)), "_definition", definition).GetComponent<SpriteRenderer>();
                var image = Add<Recolor>(parts, null, typeof(Image)).GetComponent<Image>();
                parts.SetActive(true);
                Assert.Equal("Adventures and Conquest/Recolor/Sprite", sprite.sharedMaterial.shader.name);
                Assert.Equal(Color.blue, sprite.sharedMaterial.GetColor("_Color3Out"));

                // The banner passes the three colours down to its Recolor children: yellow ends up
                // in _Color1Out and cyan in _Color2Out, on both the sprite and the image.
                banner.Recolor(Color.yellow, Color.cyan, Color.magenta);
                Assert.Equal("Adventures and Conquest/Recolor/UI", image.material.shader.name);
                Assert.Equal(Color.cyan, image.material.GetColor("_Color2Out"));
                Assert.Equal(Color.yellow, sprite.sharedMaterial.GetColor("_Color1Out"));
            }
            // At quit each recolour puts back the material it replaced.
            Assert.Equal("Sprites/Default", sprite.sharedMaterial.shader.name);
        }

        /// <summary>
        /// Records the position during the render callback, so it catches a position that only
        /// holds while the object is drawn.
        /// </summary>
        private class RenderProbe : MonoBehaviour
        {
            public Vector3 Seen;

            private void OnWillRenderObject() => Seen = transform.position;
        }

        [Fact]
        public void SmallBehaviours_FollowTheCameraAndTheFrameRate()
        {
            using (var host = new GameHost())
            {
                var world = new GameObject("World");
                world.SetActive(false);
                var camera = Child(world, "Camera", typeof(Camera)).GetComponent<Camera>();
                camera.orthographic = true;
                camera.transform.position = new Vector3(0f, 0f, -10f);
                var lens = Child(world, "Lens", typeof(CinemachineVirtualCamera)).GetComponent<CinemachineVirtualCamera>();
                // The shifter copies its offset into the virtual camera's lens shift.
                Set(Add<CameraProjectionShifter>(world, "{'_offset':{'x':0.1,'y':0.2}}"), "_virtualCamera", lens);
                var sparks = Add<ParticleFramerateTest>(world).GetComponent<ParticleSystem>();
                var main = sparks.main;
                main.playOnAwake = false;
                // With this controller present, Time.deltaTime reads 1/12 s.
                Add<CameraFramerateController>(world);
                var pixel = Add<PixelPerfectSprite>(world, null, typeof(SpriteRenderer));
                pixel.GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
                var probe = pixel.gameObject.AddComponent<RenderProbe>();
                pixel.transform.position = new Vector3(0.123f, 0.456f, 0f);
                var canvas = Child(world, "Canvas", typeof(Canvas)).GetComponent<Canvas>();
                var panel = Child(canvas.gameObject, "Panel", typeof(RectTransform)).GetComponent<RectTransform>();
                // A new RectTransform is 100x100, which is the size both pixel rects below report.
                panel.position = new Vector3(300f, 200f, 0f);
                world.SetActive(true);
                host.RunFrames(6);

                // Height is raised only around this call and restored before any assert, so a
                // failure can't leave the static at 4320.
                DisplayInformation.Height = 4320;
                var scaled = panel.GetPixelRectFromTransform(canvas);
                DisplayInformation.Height = 2160;
                Assert.Equal(new Rect(100f, 50f, 100f, 100f), scaled);
                Assert.Equal(new Rect(-50f, -50f, 100f, 100f), panel.GetPixelRectFromTransform(null));

                Assert.Equal(new Vector2(0.1f, 0.2f), lens.m_Lens.LensShift);
                Assert.Equal(1f / 12f, Time.deltaTime, 5);
                Assert.True(sparks.isPaused);
                Assert.Equal(0.6f, sparks.time, 3); // 0.2 s steps at 0, 0.2 and 0.4 s
                // While drawn, the sprite sits on a 1/108 grid: 0.123 × 108 ≈ 13.28 rounds to 13
                // and 0.456 × 108 ≈ 49.25 rounds to 49. Afterwards the transform is back at its
                // unsnapped position.
                Assert.True(probe.Seen == new Vector3(13f / 108f, 49f / 108f, 0f));
                Assert.Equal(new Vector3(0.123f, 0.456f, 0f), pixel.transform.position);
            }
        }

        [Fact]
        public void SmallBehaviours_HoldStillWhenSwitchedOff()
        {
            using (var host = new GameHost())
            {
                var world = new GameObject("World");
                world.SetActive(false);
                var spinner = Add<RotateObject>(world, "{'_rotation':{'z':90}}");
                var slider = Add<LoopingMoveRectTransform>(world, "{'_startPos':{'x':1,'y':0}}", typeof(RectTransform));
                var leader = Child(world, "Leader");
                var follower = Add<SmoothFollowParent>(leader, "{'step':1.2}");
                follower.transform.localPosition = new Vector3(0f, 0f, -1f);
                var level = Add<Projectile>(world, "{'_rotateTowardsDirection':false}");
                // The switches are cleared before activation, so no frame runs with them on.
                spinner.DoRotate = slider.DoMove = follower.DoFollow = false;
                world.SetActive(true);
                host.RunFrames(1);
                leader.transform.position = new Vector3(4f, 0f, 0f);
                // With _rotateTowardsDirection off, the projectile keeps the identity rotation but
                // still rises along its arc.
                level.StartProjectile(new Vector3(2f, 0f, 0f));
                host.RunFrames(10);

                Assert.Equal(Quaternion.identity, spinner.transform.rotation);
                Assert.Equal(new Vector2(1f, 0f), slider.GetComponent<RectTransform>().anchoredPosition);
                // Switched off, the follower sits on its parent; switched on, it smooths from there, keeping its depth.
                Assert.Equal(Vector3.zero, follower.transform.localPosition);
                Assert.Equal(Quaternion.identity, level.transform.rotation);
                Assert.True(level.transform.position.y > 0f);
                follower.DoFollow = true;
                leader.transform.position = new Vector3(8f, 0f, 0f);
                host.RunFrames(25);
                // Going from 4 to 8, 25 frames of smoothing bring the follower to exactly x 6 at
                // depth -1. Snap then puts it back on its parent.
                Assert.True(follower.transform.position == new Vector3(6f, 0f, -1f));
                follower.Snap();
                Assert.Equal(Vector3.zero, follower.transform.localPosition);
            }
        }

        [Fact]
        public void Recolor_KeepsATransparentSetOutAndWarnsWithoutARenderer()
        {
            using (new GameHost())
            {
                var logs = new System.Collections.Generic.List<string>();
                LogCallback collect = (text, _, type) => logs.Add($"{type}: {text}");
                Application.logMessageReceived += collect;
                var world = new GameObject("World");
                world.SetActive(false);
                // An empty definition still gives the renderer a material that has _Color1In but
                // no _Color1Out.
                var plain = Set(Add<Recolor>(world, null, typeof(SpriteRenderer)), "_definition", ScriptableObject.CreateInstance<ColorCollectionDefinition>());
                // This Recolor has neither a renderer nor a definition.
                Add<Recolor>(world);
                // With a full definition and still nothing to recolour, it only warns.
                var definition = ScriptableObject.CreateInstance<ColorCollectionDefinition>();
                definition.Collection = new ColorCollection { Primary = Color.red, Complementary = Color.green, Dark = Color.blue };
                Set(Add<Recolor>(world), "_definition", definition);
                world.SetActive(true);

                var material = plain.GetComponent<SpriteRenderer>().sharedMaterial;
                Assert.True(material.HasProperty("_Color1In"));
                Assert.False(material.HasProperty("_Color1Out"));
                // The two matching warnings line up with the two Recolors that have no renderer.
                Assert.Equal(2, logs.FindAll(l => l == "Warning: Recolor could not find a suitable material to use").Count);
                // Unsubscribing stops the collector from receiving logs after this test.
                Application.logMessageReceived -= collect;
            }
        }
    }
}
