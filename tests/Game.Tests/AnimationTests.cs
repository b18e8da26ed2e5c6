/*
 * Tests the game's sprite animators by building SpriteAnimation assets and their clip and layer
 * definitions in code. Plain fields are parsed from JSON, and private serialized fields and object
 * references are set by reflection. Each test starts a GameHost and spawns a prefab through its
 * container, so setup is finished before the components wake. It then steps frames with RunFrames
 * and checks sprites, renderer settings, which children are active, the events recorded in order,
 * and the log lines captured by Logs. Shared static state, such as Atmosphere.wind, is put back in
 * a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fennelia.AtmosphereNS;
using Host;
using SongsOfConquest;
using SongsOfConquest.Client.MapEntities;
using SongsOfConquest.Client.View.Animation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AnimationTests : BootTest
    {
        /// <summary>
        /// The messages logged while it lives, as "Type: message".
        /// </summary>
        private sealed class Logs : List<string>, IDisposable
        {
            /// <summary>
            /// Subscribes on construction, so only messages logged inside the using block are
            /// caught. Dispose must run to unsubscribe, or later tests would keep feeding this
            /// list.
            /// </summary>
            public Logs() => Application.logMessageReceived += Collect;

            /// <summary>
            /// Gives lines such as "Warning: SpriteAnimator(Clone):Cape is trying…", which the
            /// assertions match in full.
            /// </summary>
            private void Collect(string message, string stackTrace, LogType type) => Add($"{type}: {message}");

            public void Dispose() => Application.logMessageReceived -= Collect;
        }

        // Sets a serialized field, as the engine would from the asset or prefab.
        private static T Set<T>(T target, string name, object value)
        {
            // Walks up the base types because GetField with NonPublic does not return private
            // fields declared on a base class. The most derived type that declares the name wins.
            // The target is returned so that calls can nest, as Layer and Animation do.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return target;
                }
            }
            // No type in the chain declares the name, so a renamed serialized field fails here and
            // is not silently ignored.
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// Single quotes let the JSON sit inside C# strings. Every apostrophe becomes a double
        /// quote, so names and keys must not contain one.
        /// </summary>
        private static T Json<T>(string json) => JsonUtility.FromJson<T>(json.Replace('\'', '"'));

        /// <summary>
        /// Each sprite gets its own 64 by 32 texture, with the pivot a quarter of the way up. The
        /// UI test reads both back as sizeDelta and pivot.
        /// </summary>
        private static Sprite[] Sprites(int count) => Enumerable.Range(0, count)
            .Select(_ => Sprite.Create(new Texture2D(64, 32), new Rect(0, 0, 64, 32), new Vector2(0.5f, 0.25f))).ToArray();

        // Frames as "index[t][:event]" separated by spaces, e.g. "1 2t 3:step"; wind is a WindEffect value.
        private static SpriteAnimation.ClipDefinition Clip(string name, float rate, bool loop, string frames, int wind = 0) =>
            Json<SpriteAnimation.ClipDefinition>($"{{'_name':'{name}','_frameRate':{rate},'_loop':{(loop ? "true" : "false")},'_windEffect':{wind},'_frameDefinitions':[" +
                string.Join(",", frames.Split(' ').Select(f => f.Split(':')).Select(f =>
                    $"{{'_frameIndex':{f[0].TrimEnd('t')},'_isTrigger':{(f[0].EndsWith("t") ? "true" : "false")},'_eventKey':'{f.ElementAtOrDefault(1)}'}}")) + "]}");

        /// <summary>
        /// Sprites and material are object references, so they are set by reflection after the
        /// plain fields are parsed.
        /// </summary>
        private static SpriteAnimation.LayerDefinition Layer(string name, Sprite[] sprites, bool recolorable, int order, Material material = null, string sortingLayer = "") =>
            Set(Set(Json<SpriteAnimation.LayerDefinition>(
                    $"{{'_name':'{name}','_recolorable':{(recolorable ? "true" : "false")},'_orderInLayer':{order},'_sortingLayer':'{sortingLayer}'}}"),
                "_sprites", sprites), "_material", material);

        /// <summary>
        /// Made with CreateInstance, after which layers and clips go straight into the serialized
        /// fields.
        /// </summary>
        private static SpriteAnimation Animation(SpriteAnimation.LayerDefinition[] layers, params SpriteAnimation.ClipDefinition[] clips) =>
            Set(Set(ScriptableObject.CreateInstance<SpriteAnimation>(), "_layerDefinitions", layers), "_clipDefinitions", clips);

        /// <summary>
        /// Empty children named after a clip are expected to be active only while that clip plays,
        /// as the tests check for Attack, Idle Glow and Walk Dust.
        /// </summary>
        private static GameObject Child(Component parent, string name, params Type[] components)
        {
            var child = new GameObject(name, components);
            child.transform.SetParent(parent.transform);
            return child;
        }

        // A prefab with the other components and then T, set up as saved, spawned through the container as a scene would.
        private static T Spawn<T>(GameHost host, Action<T> setup, params Type[] others) where T : Component
        {
            // The template starts inactive, so adding components does not run their Awake or
            // OnEnable before setup has filled the fields.
            var prefab = new GameObject(typeof(T).Name);
            prefab.SetActive(false);
            foreach (var type in others)
            {
                prefab.AddComponent(type);
            }
            setup(prefab.AddComponent<T>());
            // The copy is made through the container, as a scene's prefab would be. Activating it
            // next runs the components' startup with setup already done.
            var made = host.Container.InstantiatePrefab(prefab);
            made.SetActive(true);
            // Returns the copy's component, not the template's; the template is left inactive.
            return made.GetComponent<T>();
        }

        /// <summary>
        /// Each name becomes an empty child of the animator. Attack in the first test matches a
        /// clip and should follow it.
        /// </summary>
        private static SpriteAnimator SpriteAnimator(GameHost host, SpriteAnimation animation, params string[] children) =>
            Spawn<SpriteAnimator>(host, a =>
            {
                Set(a, "_animation", animation);
                Array.ForEach(children, c => Child(a, c));
            });

        /// <summary>
        /// The layer's transform carries the SpriteRenderer that the layer draws with. The tests
        /// read sprite, colour, sorting order and enabled from it.
        /// </summary>
        private static SpriteRenderer Renderer(ISpriteAnimator animator, string layer) =>
            animator.GetLayer(layer).GetTransform().GetComponent<SpriteRenderer>();

        /// <summary>
        /// Forcing play when not visible lets these animators step without a camera. The visibility
        /// test leaves this off and adds a camera instead.
        /// </summary>
        private static void SimpleClips(SimpleSpriteAnimator animator, Sprite[] sprites, params SpriteAnimation.ClipDefinition[] clips)
        {
            Set(animator, "_sprites", sprites);
            Set(animator, "_clips", clips);
            Set(animator, "_forcePlayEvenIfNotVisible", true);
        }

        /// <summary>
        /// Each event is appended as text, so one list shows the order in which the animator raises
        /// them. The handlers stay attached for the animator's lifetime.
        /// </summary>
        private static List<string> Record(ISpriteAnimator animator)
        {
            var events = new List<string>();
            animator.OnTrigger += () => events.Add("trigger");
            animator.OnEventTrigger += key => events.Add(key);
            animator.OnNewFrame += frame => events.Add("frame" + frame);
            animator.OnComplete += () => events.Add("complete");
            animator.OnAnimationCompleted += clip => events.Add("completed " + clip);
            animator.OnAnimationStarted += clip => events.Add("started " + clip);
            return events;
        }

        [Fact]
        public void SpriteAnimator_PlaysLayeredClipsWithEventsAndRefusesUnknownClip()
        {
            using (var host = new GameHost())
            using (var logs = new Logs())
            {
                // Separate sprite arrays for the two layers let each renderer's sprite be traced
                // back to its own layer.
                var body = Sprites(3);
                var shadow = Sprites(3);
                // Clip frame indices are 1-based: Idle's first frame, 1, shows body[0]. Body is
                // recolorable and Shadow is not, which decides which layer gets a TeamColorNode.
                var animation = Animation(new[] { Layer("Body", body, true, 1), Layer("Shadow", shadow, false, 0) },
                    Clip("Idle", 60, true, "1 2t 3:step"), Clip("Attack", 60, false, "3 1"));
                // The child named Attack matches the Attack clip, so it should be off while Idle
                // plays and on once Attack does.
                var animator = SpriteAnimator(host, animation, "Attack");
                var events = Record(animator);

                Assert.Equal("Idle", animator.CurrentClipName);
                Assert.Same(body[0], Renderer(animator, "Body").sprite);
                Assert.False(animator.transform.Find("Attack").gameObject.activeSelf);
                Assert.NotNull(Renderer(animator, "Body").GetComponent<TeamColorNode>());
                Assert.Null(Renderer(animator, "Shadow").GetComponent<TeamColorNode>());
                // The expected list has one step per frame. The step to 2 raises its trigger
                // before the frame event, the step to 3 raises its key "step" before the frame
                // event, and the wrap to 1 raises complete and completed first.
                host.RunFrames(3);
                // OnNewFrame comes once per frame, with the 1-based frame index.
                Assert.Equal(new[] { "trigger", "frame2", "step", "frame3", "complete", "completed Idle", "frame1" }, events);
                Assert.Same(shadow[0], Renderer(animator, "Shadow").sprite);

                events.Clear();
                // Play returns true for a known clip and false for an unknown one. The unknown
                // clip is logged, not thrown.
                Assert.True(animator.Play("Attack"));
                Assert.False(animator.Play("Missing"));
                // Play itself shows Attack's first frame, 3, and raises started. The two frames
                // then reach frame 1, and because the clip does not loop, it completes on that
                // frame.
                host.RunFrames(2);
                Assert.Equal("Attack", animator.CurrentClipName);
                Assert.True(animator.transform.Find("Attack").gameObject.activeSelf);
                Assert.Same(body[0], Renderer(animator, "Body").sprite);
                // A non-looping clip holds its last frame and completes again at each step.
                Assert.Equal(new[] { "frame3", "started Attack", "frame1", "complete", "completed Attack", "frame1" }, events);
                // Instantiated objects carry Unity's "(Clone)" suffix, which the log line
                // includes.
                Assert.Contains("Log: Clip named Missing was not found on SpriteAnimator(Clone)", logs);
            }
        }

        [Fact]
        public void SpriteAnimator_AppliesColourAlphaFlipSortingAndVisibilityPerLayer()
        {
            using (var host = new GameHost())
            {
                var animation = Animation(new[] { Layer("Body", Sprites(1), true, 1), Layer("Shadow", Sprites(1), false, 0) }, Clip("Idle", 6, true, "1"));
                var animator = SpriteAnimator(host, animation);
                var body = Renderer(animator, "Body");
                var shadow = Renderer(animator, "Shadow");

                Assert.Equal(1, body.sortingOrder);
                Assert.Same(body.transform, animator.DefaultSpriteTransform);
                // Colour and alpha combine per layer. Body, which is recolorable, takes red with
                // alpha 0.5, while Shadow keeps white and takes only the alpha.
                animator.Color = Color.red;
                animator.Alpha = 0.5f;
                // The flip is expected on the layers' shared parent, as a local x scale of -1, not
                // on each renderer.
                animator.FlipX = true;
                animator.SortingOrder = 10;
                // Hiding is expected to disable each renderer rather than its GameObject. It also
                // moves DefaultSpriteTransform from the Body layer to the animator itself.
                animator.Visible = false;

                Assert.Equal(new Color(1, 0, 0, 0.5f), body.color);
                Assert.Equal(new Color(1, 1, 1, 0.5f), shadow.color);
                Assert.Equal(-1f, body.transform.parent.localScale.x);
                // Each layer's order is added once to the animator's.
                Assert.Equal(11, body.sortingOrder);
                Assert.Equal(10, shadow.sortingOrder);
                Assert.False(body.enabled || shadow.enabled);
                Assert.Same(animator.transform, animator.DefaultSpriteTransform);
            }
        }

        [Fact]
        public void SpriteAnimator_PausesSlowsStopsAndRewinds()
        {
            using (var host = new GameHost())
            {
                var sprites = Sprites(4);
                var animator = SpriteAnimator(host, Animation(new[] { Layer("Body", sprites, true, 0) }, Clip("Walk", 60, true, "1 2 3 4")));
                var body = Renderer(animator, "Body");

                // While the animator is paused no step happens, so the 0-based CurrentFrameIndex
                // stays at 0.
                animator.Pause();
                host.RunFrames(2);
                Assert.Equal(0, animator.CurrentFrameIndex);
                animator.Unpause();
                // At half speed four frames give two steps, from index 0 to 2, which shows
                // sprites[2], clip frame 3.
                animator.FrameRateMultiplier = 0.5f;
                host.RunFrames(4);
                Assert.Equal(2, animator.CurrentFrameIndex);
                Assert.Same(sprites[2], body.sprite);
                // Rewind shows the first sprite at once, without waiting for a frame.
                animator.Rewind();
                Assert.Same(sprites[0], body.sprite);
                // Stop clears the clip name and leaves the first sprite shown; the later frames
                // change nothing.
                animator.Stop();
                host.RunFrames(2);
                Assert.False(animator.IsPlaying);
                Assert.Equal("", animator.CurrentClipName);
                Assert.Same(sprites[0], body.sprite);
            }
        }

        [Fact]
        public void SpriteAnimator_ReusesItsSpriteContainerOrRebuildsIt()
        {
            using (var host = new GameHost())
            {
                var sprites = Sprites(2);
                var animation = Animation(new[] { Layer("Body", sprites, true, 2) }, Clip("Idle", 6, true, "2"));
                // A layer set up in the editor, with its own order that stays as a base.
                var animator = Spawn<SpriteAnimator>(host, a =>
                {
                    Set(a, "_animation", animation);
                    // A "Sprite" child holding a Body renderer with order 5 stands for a layer set
                    // up in the editor.
                    Child(Child(a, "Sprite").transform, "Body", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sortingOrder = 5;
                });
                var body = Renderer(animator, "Body");

                // The existing Sprite child is reused, so no second child is added. Idle's frame 2
                // shows sprites[1].
                Assert.Equal(1, animator.transform.childCount);
                Assert.Same(sprites[1], body.sprite);
                // The order adds up as 10 from the animator, 5 from the editor-set base and 2 from
                // the layer definition, giving 17.
                animator.SortingOrder = 10;
                Assert.Equal(17, body.sortingOrder);

                // Generate(true) rebuilds the layers, and the old Body is gone after the next
                // frame. Unity's overloaded == reports a destroyed object as null, which
                // Assert.Null would not detect.
                animator.Generate(true);
                host.RunFrames(1);
                Assert.True(body == null);
                Assert.Equal(1, animator.transform.childCount);
                // The rebuilt renderer has only the layer's own order, 2. Neither the editor base
                // of 5 nor the animator's 10 carries over.
                Assert.Equal(2, Renderer(animator, "Body").sortingOrder);

                // With no animation set, Generate throws a NullReferenceException whose message
                // names the object.
                animator.Animation = null;
                var error = Assert.Throws<NullReferenceException>(() => animator.Generate(false));
                Assert.Equal("Missing animation source for (SpriteAnimator(Clone))", error.Message);
            }
        }

        [Fact]
        public void SpriteAnimator_ReportsFaultyAnimationData()
        {
            using (var host = new GameHost())
            using (var logs = new Logs())
            {
                var body = Sprites(2);
                // Units has no layer number, which the warning shows as -1. Water is Unity's
                // built-in layer 4.
                var animation = Animation(new[] { Layer("Cape", Sprites(1), true, 1, null, "Units"), Layer("Body", body, true, 0, null, "Water") },
                    Clip("Idle", 60, true, "1 2"), Clip("Empty", 6, true, "1"));
                // Clears the second clip's frames after parsing, so Empty has no frames at all.
                Set(animation.Clips[1], "_frameDefinitions", new SpriteAnimation.FrameDefinition[0]);
                var animator = SpriteAnimator(host, animation);

                // An unknown sorting layer is kept for drawing, but not as the object's layer.
                Assert.Equal("Units", Renderer(animator, "Cape").sortingLayerName);
                Assert.Equal(0, Renderer(animator, "Cape").gameObject.layer);
                Assert.Equal(4, Renderer(animator, "Body").gameObject.layer);
                Assert.Contains("Warning: SpriteAnimator(Clone):Cape is trying to set an invalid layer: Units (-1)", logs);
                // A clip with no frames counts as absent: Has and Play both return false.
                Assert.False(animator.Has("Empty"));
                Assert.False(animator.Play("Empty"));
                // Cape has no second sprite: the frame is logged and no later layer is drawn.
                host.RunFrames(1);
                Assert.Same(body[0], Renderer(animator, "Body").sprite);
                Assert.Contains("Error: Missing frames for SpriteAnimator(Clone) clip Idle or sprite is null", logs);
            }
        }

        [Fact]
        public void UISpriteAnimator_BuildsImageLayersWithReplacedMaterialsTintAndTeamColours()
        {
            using (var host = new GameHost())
            {
                // The two materials use different shaders. Layers on the world material get the UI
                // one through the replacement list.
                var world = new Material(Shader.Find("Sprites/Default"));
                var ui = new Material(Shader.Find("UI/Default"));
                var body = Sprites(2);
                var animation = Animation(new[] { Layer("Body", body, true, 1, world), Layer("Cape", Sprites(2), true, 2, world), Layer("Glow", Sprites(2), false, 0, ui) },
                    Clip("Idle", 60, true, "1 2"));
                // The parent has a RectTransform, as a UI parent would.
                var parent = new GameObject("Portrait", typeof(RectTransform)).transform;
                // Glow's material has no replacement entry, so that layer is dropped.
                var animator = UISpriteAnimator.Instantiate(animation, new[] { new UISpriteAnimator.ReplacementMaterial { from = world, to = ui } },
                    parent, Vector2Int.zero, false);
                // The Body image is taken before any frame runs; that frame then moves it to
                // Idle's second sprite, body[1].
                var image = animator.GetLayer("Body").GetTransform().GetComponent<Image>();
                host.RunFrames(1);

                Assert.Null(animator.GetLayer("Glow"));
                Assert.Equal(new[] { "Body", "Cape" }, animator.GetComponentsInChildren<Image>().Select(i => i.name));
                Assert.Same(parent, animator.transform.parent);
                Assert.Equal(new Vector3(2, 2, 2), animator.transform.localScale);
                Assert.Equal(new Vector3(0.5f, 0, 0), animator.transform.localPosition);
                Assert.Same(ui, image.material);
                Assert.Same(body[1], image.sprite);
                // Size and pivot come from the sprite, which Sprites made 64 by 32 with pivot
                // (0.5, 0.25).
                Assert.Equal(new Vector2(64, 32), image.rectTransform.sizeDelta);
                Assert.Equal(new Vector2(0.5f, 0.25f), image.rectTransform.pivot);
                // UI layers sort by depth: 10 plus Body's order of 1 gives a local z of 11.
                animator.SortingOrder = 10;
                Assert.Equal(11f, image.rectTransform.localPosition.z);
                Assert.NotNull(image.GetComponent<TeamColorUINode>());

                // A tint hides the team colours; white brings them back.
                animator.SetTintColor(Color.red);
                // Under a non-white tint the Body image's own GameObject is inactive, while Cape
                // reports the tint as its colour.
                Assert.False(image.gameObject.activeSelf);
                Assert.Equal(Color.red, animator.GetLayer("Cape").GetColor());
                // White makes the Body image active again and leaves its colour white.
                animator.SetTintColor(Color.white);
                Assert.True(image.gameObject.activeSelf);
                Assert.Equal(Color.white, image.color);
            }
        }

        [Fact]
        public void SimpleSpriteAnimator_PlaysNamedClipsWithChildrenAndEvents()
        {
            using (var host = new GameHost())
            {
                var sprites = Sprites(3);
                var animator = Spawn<SimpleSpriteAnimator>(host, a =>
                {
                    // Idle wraps, with a trigger on its second frame and a key on its third. Walk
                    // does not loop.
                    SimpleClips(a, sprites, Clip("Idle", 60, true, "1 2t 3:step"), Clip("Walk", 60, false, "3 2"));
                    // Autoplay picks Walk when the copy wakes, so Walk is current as soon as Spawn
                    // returns.
                    Set(a, "_autoplayOnAwake", true);
                    Set(a, "_autoplayClipName", "Walk");
                    // Children named after a clip follow it: Idle Glow is off during Walk and Walk
                    // Dust is on. Idle Glow's own order of 2 is later kept as an offset.
                    Child(a, "Idle Glow", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sortingOrder = 2;
                    Child(a, "Walk Dust");
                }, typeof(SpriteRenderer));
                var renderer = animator.GetComponent<SpriteRenderer>();
                var glow = animator.transform.Find("Idle Glow");
                var events = Record(animator);

                Assert.Equal("Walk", animator.CurrentClipName);
                Assert.False(glow.gameObject.activeSelf);
                Assert.True(animator.transform.Find("Walk Dust").gameObject.activeSelf);
                // Walk starts on sprite index 2 (frame 3). One step reaches frame 2, sprites[1],
                // and the second step holds it while completing.
                host.RunFrames(2);
                Assert.Same(sprites[1], renderer.sprite);

                // Switching to Idle raises started. In this animator the frame event comes before
                // the trigger and the key, the reverse of SpriteAnimator in the first test.
                Assert.True(animator.Play("Idle"));
                host.RunFrames(3);
                Assert.True(glow.gameObject.activeSelf);
                Assert.Same(sprites[0], renderer.sprite);
                // OnNewFrame gives the 0-based sprite index, once per step.
                Assert.Equal(new[] { "frame1", "complete", "completed Walk", "frame1", "started Idle", "frame1", "trigger", "frame2", "step", "complete", "completed Idle", "frame0" }, events);
                // An unknown clip is refused and the current one keeps playing.
                Assert.False(animator.Play("Run"));
                Assert.Equal("Idle", animator.CurrentClipName);

                // The renderer takes the order as given, and Idle Glow adds its own 2 to get 12.
                animator.SortingOrder = 10;
                Assert.Equal(10, renderer.sortingOrder);
                Assert.Equal(12, glow.GetComponent<SpriteRenderer>().sortingOrder);
            }
        }

        [Fact]
        public void SimpleSpriteAnimator_ShowsAClipsFirstSpriteAtOnceAndStepsOnlyWhileACameraSeesIt()
        {
            using (var host = new GameHost())
            {
                var sprites = Sprites(4);
                // A new camera sits at the origin facing +z, so the animator moved to z = 10 is in
                // its view. _forcePlayEvenIfNotVisible is left unset in this test.
                var camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
                var animator = Spawn<SimpleSpriteAnimator>(host, a =>
                {
                    Set(a, "_sprites", sprites);
                    Set(a, "_clips", new[] { Clip("Idle", 60, true, "2 3"), Clip("Die", 60, false, "1 4") });
                }, typeof(SpriteRenderer));
                animator.transform.position = new Vector3(0, 0, 10);
                var renderer = animator.GetComponent<SpriteRenderer>();
                // Idle's first frame, 2, is shown before any frame runs.
                Assert.Same(sprites[1], renderer.sprite);
                // Play shows Die's first frame, sprites[0], at once; two frames later it is on
                // frame 4, sprites[3].
                animator.Play("Die");
                Assert.Same(sprites[0], renderer.sprite);
                host.RunFrames(2);
                Assert.Same(sprites[3], renderer.sprite);

                // With the camera off nothing sees the animator. Play still shows Idle's first
                // sprite, but the five frames step nothing.
                camera.enabled = false;
                host.RunFrames(1);
                animator.Play("Idle");
                host.RunFrames(5);
                Assert.Same(sprites[1], renderer.sprite);
            }
        }

        [Fact]
        public void SimpleSyncedSpriteAnimator_FollowsTheAnimatorsFrames()
        {
            using (var host = new GameHost())
            using (var logs = new Logs())
            {
                var overlay = Sprites(3);
                // Builds a three-frame parent animator whose Overlay child holds a synced animator
                // with the given sprites, and returns the overlay's renderer.
                SpriteRenderer Synced(Sprite[] sprites) => Spawn<SimpleSpriteAnimator>(host, a =>
                {
                    SimpleClips(a, Sprites(3), Clip("Idle", 60, true, "1 2 3"));
                    Set(Child(a, "Overlay", typeof(SpriteRenderer), typeof(SimpleSyncedSpriteAnimator)).GetComponent<SimpleSyncedSpriteAnimator>(), "_sprites", sprites);
                }, typeof(SpriteRenderer)).transform.GetChild(0).GetComponent<SpriteRenderer>();

                var synced = Synced(overlay);
                Assert.Same(overlay[0], synced.sprite);
                // The overlay shows the sprite at the parent's frame index: two steps reach index
                // 2, and the third wraps to 0.
                host.RunFrames(2);
                Assert.Same(overlay[2], synced.sprite);
                host.RunFrames(1);
                Assert.Same(overlay[0], synced.sprite);

                // Two overlay sprites against three parent frames is refused. The log type and the
                // exception's own type name both appear, hence "Exception" twice.
                Synced(Sprites(2));
                Assert.Contains("Exception: Exception: This sync animator does not have the same number of frames as its parent", logs);
            }
        }

        [Fact]
        public void RandomSpriteAnimatorPlayer_PlaysRandomIdleClipsOneAfterAnother()
        {
            using (var host = new GameHost())
            {
                // Real time runs ahead of the frames while the host boots; catch it up.
                while (Time.realtimeSinceStartup > Time.unscaledTime)
                {
                    host.RunFrames(1);
                }
                // A fixed seed keeps Random's draws the same on every run.
                UnityEngine.Random.InitState(7);
                var started = new List<string>();
                // One clip length for two clips: the second falls back to the first length.
                var player = Spawn<RandomSpriteAnimatorPlayer>(host, p =>
                {
                    SimpleClips(p.GetComponent<SimpleSpriteAnimator>(), Sprites(2), Clip("Idle", 30, true, "1 2"), Clip("Yawn", 30, false, "2 1"));
                    Set(p, "_randomClipLengths", new[] { 0.2f });
                }, typeof(SpriteRenderer), typeof(SimpleSpriteAnimator));
                var animator = player.GetComponent<SimpleSpriteAnimator>();
                animator.OnAnimationStarted += started.Add;

                // The range only requires both clips to start several times over 120 frames, not
                // an exact sequence.
                host.RunFrames(120);
                Assert.Contains("Idle", started);
                Assert.Contains("Yawn", started);
                Assert.InRange(started.Count, 6, 40);
            }
        }

        [Fact]
        public void SimpleUISpriteAnimator_LoopsItsSprites()
        {
            using (var host = new GameHost())
            {
                var sprites = Sprites(3);
                var image = Spawn<SimpleUISpriteAnimator>(host, a => Set(Set(a, "_sprites", sprites), "_framerate", 30f), typeof(Image)).GetComponent<Image>();
                var shown = new List<Sprite>();
                // The sprite is read after each single frame.
                for (var i = 0; i < 8; i++)
                {
                    host.RunFrames(1);
                    shown.Add(image.sprite);
                }
                // At 30 sprites per second the expected sprite changes every second frame and
                // wraps from 2 to 0.
                Assert.Equal(new[] { 0, 1, 1, 2, 2, 0, 0, 1 }, shown.Select(s => Array.IndexOf(sprites, s)));
            }
        }

        [Fact]
        public void WindEffect_RaisesAClipsFrameRateWithTheWind()
        {
            using (var host = new GameHost())
            {
                // Atmosphere.wind is static, so it is reset in finally to keep other tests' clips
                // at their plain rates.
                Atmosphere.wind = 2f;
                try
                {
                    var animator = SpriteAnimator(host, Animation(new[] { Layer("Tree", Sprites(3), false, 0) },
                        Clip("Calm", 6, true, "1 2 3"), Clip("Sway", 6, true, "1 2 3", (int)WindEffect.Light), Clip("Storm", 6, true, "1 2 3", (int)WindEffect.Heavy)));

                    // Calm ignores the wind: 3 frames at 6 per second take 0.5 s. Sway's 0.25 s
                    // means 12 frames per second, and Storm's 3/22 s means 22.
                    Assert.Equal(0.5f, animator.EstimatedClipLength("Calm"), 4);
                    Assert.Equal(0.25f, animator.EstimatedClipLength("Sway"), 4);
                    Assert.Equal(3f / 22f, animator.EstimatedClipLength("Storm"), 4);
                    // Six frames leave Calm on index 0, while the faster Sway reaches index 1 in
                    // the same six.
                    host.RunFrames(6);
                    Assert.Equal(0, animator.CurrentFrameIndex);
                    animator.Play("Sway");
                    host.RunFrames(6);
                    Assert.Equal(1, animator.CurrentFrameIndex);
                }
                finally
                {
                    Atmosphere.wind = 0f;
                }
            }
        }
    }
}
