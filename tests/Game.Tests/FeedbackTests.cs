/*
 * Checks the game's visual feedback pieces (animation triggers, the blend-shape animator, the
 * MMFeedbacks-based feedbacks, the ghost trail and the blood toggle). Each test builds a small
 * object tree inside a GameHost, advances it with RunFrames and asserts on colours, materials,
 * clips, positions and the atmosphere time. Components are made with Add, which fills serialized
 * fields from JSON. Set then assigns, by reflection, the run-time objects the JSON cannot name,
 * such as sprites, materials and gradients. Frame counts are read at 60 frames a second, so 6
 * frames is a 0.1 s fade.
 */
using System.Linq;
using System.Reflection;
using Fennelia.AtmosphereNS;
using Fennelia.Utilities;
using Host;
using MoreMountains.Feedbacks;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.Client.View.Animation;
using SongsOfConquest.Client.View.Effects;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FeedbackTests : BootTest
    {
        // Both clips run from sprite 1; "idle" loops a frame per engine frame, "attack" (10 engine frames a frame) passes "hit" then "land".
        private const string Clips = "[{\"_name\":\"idle\",\"_frameRate\":120,\"_loop\":true,\"_frameDefinitions\":[{\"_frameIndex\":1},{\"_frameIndex\":2}]},"
            + "{\"_name\":\"attack\",\"_frameRate\":6,\"_frameDefinitions\":[{\"_frameIndex\":1},{\"_frameIndex\":2,\"_eventKey\":\"hit\"},{\"_frameIndex\":1,\"_eventKey\":\"land\"}]},"
            + "{\"_name\":\"cheer\",\"_frameRate\":6,\"_frameDefinitions\":[{\"_frameIndex\":1},{\"_frameIndex\":2}]},"
            + "{\"_name\":\"walk\",\"_frameRate\":120,\"_loop\":true,\"_frameDefinitions\":[{\"_frameIndex\":2},{\"_frameIndex\":1}]}]";

        /// <summary>
        /// Assigns a field by name whatever its access. It starts at the object's runtime type and
        /// climbs base types until one declares the field. If no type in the chain has the field,
        /// the loop steps to a null type and the lookup throws.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            var type = target.GetType();
            // GetField with NonPublic sees private fields only of the type it is asked on, not
            // inherited ones, hence the climb through BaseType.
            while (type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null)
            {
                type = type.BaseType;
            }
            type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// Adds a component, then overwrites its serialized fields from JSON; fields the JSON
        /// leaves out keep the component's own defaults. On an inactive object, Awake and OnEnable
        /// wait for activation and so see the JSON values. On an active object they have already
        /// run by the time the JSON is applied.
        /// </summary>
        private static T Add<T>(GameObject owner, string json) where T : Component
        {
            var component = owner.AddComponent<T>();
            JsonUtility.FromJsonOverwrite(json, component);
            return component;
        }

        /// <summary>
        /// Makes a named child under parent; a child of an inactive unit stays inactive in the
        /// hierarchy until the unit is switched on.
        /// </summary>
        private static GameObject Part(GameObject parent, string name)
        {
            var part = new GameObject(name);
            part.transform.SetParent(parent.transform);
            return part;
        }

        /// <summary>
        /// Two 1×1 sprites on fresh textures, made anew on each call so no two tests share them.
        /// </summary>
        private static Sprite[] Sprites() =>
            new[] { Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero), Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) };

        /// <summary>
        /// An inactive unit whose sprite animator has one layer, "Sprite", and the clips above; activating it plays "idle".
        /// </summary>
        private static GameObject Unit()
        {
            // The one layer is named "Sprite", the name later passed to GetLayer; its sprites are
            // made at run time, so they go in by Set after the JSON.
            var animation = ScriptableObject.CreateInstance<SpriteAnimation>();
            JsonUtility.FromJsonOverwrite("{\"_layerDefinitions\":[{\"_name\":\"Sprite\",\"_recolorable\":false}],\"_clipDefinitions\":" + Clips + "}", animation);
            Set(animation.Layers[0], "_sprites", Sprites());
            var unit = new GameObject("Unit");
            // Kept inactive so triggers and feedbacks added afterwards get their JSON before any
            // of their enable code runs.
            unit.SetActive(false);
            unit.AddComponent<SpriteAnimator>().Animation = animation;
            return unit;
        }

        private static SimpleSpriteAnimator SimpleAnimator(GameObject owner)
        {
            // The animator gets a SpriteRenderer beside it on the same object, and the same clip
            // JSON as the unit.
            owner.AddComponent<SpriteRenderer>();
            var animator = Add<SimpleSpriteAnimator>(owner, "{\"_forcePlayEvenIfNotVisible\":true,\"_clips\":" + Clips + "}");
            Set(animator, "_sprites", Sprites());
            return animator;
        }

        private static Gradient Gradient(Color from, Color to)
        {
            var gradient = new Gradient();
            // A single alpha key at 1 keeps the gradient opaque throughout, so only the colour
            // moves; e.g. green runs from 0 at red to 1 at white.
            gradient.SetKeys(new[] { new GradientColorKey(from, 0f), new GradientColorKey(to, 1f) }, new[] { new GradientAlphaKey(1f, 0f) });
            return gradient;
        }

        /// <summary>
        /// Attack shows 10 engine frames per clip frame, so after Play "hit" falls at frame 10 and
        /// "land" at frame 20. The glow follows the attack clip and the dust the "hit" event. Idle
        /// matches neither, so after the first 2 frames both are still off.
        /// </summary>
        [Fact]
        public void AnimationTriggers_FadeAndParticlesFollowTheAnimatorsClipsAndEvents()
        {
            using (var host = new GameHost())
            {
                var unit = Unit();
                var glow = Part(unit, "Glow").AddComponent<SpriteRenderer>();
                glow.color = Color.clear;
                Add<FadeOutAnimationTrigger>(glow.gameObject,
                    "{\"_type\":0,\"_stopMode\":1,\"_ids\":[\"attack\",\"cast\"],\"_start\":{\"Duration\":0.1},\"_stop\":{\"Delay\":0.05,\"Duration\":0.1}}");
                var dust = Part(unit, "Dust").AddComponent<ParticleSystem>();
                var main = dust.main;
                main.playOnAwake = false;
                var emission = dust.emission;
                // A steady emission rate makes sure particles exist within the few frames between
                // "hit" and the check.
                emission.rateOverTime = 100f;
                // "land" is not one of its events: it stops the dust at once, clearing it.
                Add<ParticleAnimationTrigger>(dust.gameObject, "{\"_type\":2,\"_stopMode\":2,\"_ids\":[\"hit\"]}");
                unit.SetActive(true);
                var animator = unit.GetComponent<SpriteAnimator>();
                host.RunFrames(2);
                Assert.Equal(0f, glow.color.a);
                Assert.False(dust.isPlaying);

                animator.Play("attack");
                // At 15 frames the 0.1 s (6 frame) fade-in is done, and "hit" at frame 10 has
                // started the dust.
                host.RunFrames(15);
                Assert.True(glow.color.a >= 1f);
                Assert.True(dust.isPlaying);
                Assert.True(dust.particleCount > 0);

                // Frame 25 is past "land" at frame 20.
                host.RunFrames(10);
                Assert.True(dust.isStopped);
                Assert.Equal(0, dust.particleCount);

                // Leaving attack starts the glow's stop: a 0.05 s (3 frame) delay, then a 0.1 s (6
                // frame) fade. So at 3 frames it is still lit, and by 12 it is dark.
                animator.Play("idle");
                host.RunFrames(3);
                Assert.True(glow.color.a >= 1f);
                host.RunFrames(9);
                Assert.True(glow.color.a <= 0f);
            }
        }

        /// <summary>
        /// The three blend shapes form a line from "Closed" to "Open", and Animate crossfades
        /// between neighbours along it. The first frame puts the first shape at full weight.
        /// </summary>
        [Fact]
        public void BlendShapeAnimator_CrossfadesTheShapesTowardsTheClampedTarget()
        {
            using (var host = new GameHost())
            {
                var mesh = new Mesh();
                foreach (var shape in new[] { "Closed", "Half", "Open" })
                {
                    // One frame of weight 100 per shape with no vertex deltas; only the weights
                    // are checked.
                    mesh.AddBlendShapeFrame(shape, 100f, null, null, null);
                }
                var chest = new GameObject("Chest");
                var renderer = chest.AddComponent<SkinnedMeshRenderer>();
                renderer.sharedMesh = mesh;
                var animator = chest.AddComponent<BlendShapeAnimator>();
                host.RunFrames(1);
                Assert.Equal(new[] { 100f, 0f, 0f }, Enumerable.Range(0, 3).Select(renderer.GetBlendShapeWeight));

                // Beyond the end: clamped to 1, reached in half a second, eased in.
                animator.Animate(1.5f, Curves.Type.EaseIn, 2f);
                // 15 frames is half the 0.5 s. The expected 50/50 on the first two shapes is a
                // quarter of the way along the line, where a linear move would already sit fully
                // on "Half".
                host.RunFrames(15);
                Assert.Equal(50f, renderer.GetBlendShapeWeight(0), 1);
                Assert.Equal(50f, renderer.GetBlendShapeWeight(1), 1);
                // 35 frames in all passes the 30 needed, so only the last shape is left.
                host.RunFrames(20);
                Assert.Equal(new[] { 0f, 0f, 100f }, Enumerable.Range(0, 3).Select(renderer.GetBlendShapeWeight));

                // From 1 to 0.75 is a quarter of the line at rate 4, about 4 frames, so the target
                // is reached within 10. That point lies midway between "Half" and "Open", which
                // rounds to 50 and 50.
                animator.Animate(0.75f, Curves.Type.Linear, 4f);
                host.RunFrames(10);
                Assert.Equal(new[] { 0f, 50f, 50f }, Enumerable.Range(0, 3).Select(i => Mathf.Round(renderer.GetBlendShapeWeight(i))));
            }
        }

        /// <summary>
        /// Starts a whole feedback set just by activating the troop, then checks each feedback
        /// part-way at 6 frames and finished at 66. The set covers atmosphere time, shake, both
        /// sprite animators, a swapped material, colour gradients and banner fading.
        /// </summary>
        [Fact]
        public void LavaFeedbacks_DoTheirWorkWhenAnAutoplayedEffectStarts()
        {
            using (var host = new GameHost())
            {
                // Atmosphere.time is static and shared with other tests, so it is set here; the
                // last check shows it returns to this value.
                Atmosphere.time = 0.25f;
                var troop = Unit();
                troop.transform.localPosition = new Vector3(3f, 1f, 0f);
                var animator = troop.GetComponent<SpriteAnimator>();
                var slash = SimpleAnimator(Part(troop, "Slash"));
                var tint = Part(troop, "Tint").AddComponent<SpriteRenderer>();
                var shadow = Part(troop, "Shadow").AddComponent<SpriteRenderer>();
                var banner = Part(troop, "Banner");
                var flags = new[] { Part(banner, "Flag").AddComponent<SpriteRenderer>(), Part(banner, "Pole").AddComponent<SpriteRenderer>() };
                var flash = new Material(Shader.Find("Sprites/Default"));

                Add<MMFeedbackLavaAtmosphere>(troop, "{\"_targetTimeOfDay\":1}");
                Add<MMFeedbackShakeTransform>(troop, "{}");
                Add<MMFeedbackSpriteAnimator>(troop, "{\"_animationName\":\"attack\"}");
                // The simple animator sits on a child, so its feedback is pointed at it by
                // reflection.
                Set(Add<MMFeedbackSimpleSpriteAnimator>(troop, "{\"_animationName\":\"attack\"}"), "_spriteAnimatorTarget", slash);
                Set(Add<MMFeedbackSpriteMaterial>(troop, "{}"), "_material", flash);
                var color = Add<MMFeedbackSpriteColor>(troop, "{}");
                Set(color, "_spriteTarget", tint);
                Set(color, "_gradient", Gradient(Color.red, Color.white));
                // No duration: the shadow keeps its colour.
                var still = Add<MMFeedbackSpriteColor>(troop, "{\"_duration\":0}");
                Set(still, "_spriteTarget", shadow);
                Set(still, "_gradient", Gradient(Color.red, Color.white));
                var fade = troop.AddComponent<MMFeedbackLavaFadeSprites>();
                // Fades every sprite under the banner, flag and pole alike, along an alpha curve
                // running from 0 to 1.
                fade.SpriteParent = banner.transform;
                fade.AlphaCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
                // Autoplay is wired to the troop's own MMFeedbacks, so activation alone starts
                // them with no PlayFeedbacks call.
                Set(troop.AddComponent<MMFeedbacksAutoplay>(), "_mmFeedbacks", troop.GetComponent<MMFeedbacks>());
                troop.SetActive(true);
                var body = animator.GetLayer("Sprite");
                // The body's material before any feedback, kept to check it is put back.
                var material = body.GetTransform().GetComponent<SpriteRenderer>().sharedMaterial;

                // At 6 frames every feedback is part-way, so the checks use open ranges rather
                // than end values.
                host.RunFrames(6);
                Assert.InRange(Atmosphere.time, 0.3f, 0.99f);
                Assert.NotEqual(new Vector3(3f, 1f, 0f), troop.transform.localPosition);
                Assert.InRange(Vector3.Distance(new Vector3(3f, 1f, 0f), troop.transform.localPosition), 0f, 0.7f);
                Assert.Equal("attack", animator.CurrentClipName);
                Assert.True(slash.gameObject.activeSelf);
                Assert.Same(flash, body.GetTransform().GetComponent<SpriteRenderer>().sharedMaterial);
                Assert.InRange(tint.color.g, 0.01f, 0.99f);
                Assert.All(flags, f => Assert.InRange(f.color.a, 0.01f, 0.99f));

                // At 66 frames attack's 30 frames are over, and the troop is back on idle. The
                // slash is hidden, the material restored and the gradients at their white end.
                host.RunFrames(60);
                Assert.Equal(1f, Atmosphere.time);
                Assert.Equal(new Vector3(3f, 1f, 0f), troop.transform.localPosition);
                Assert.Equal("idle", animator.CurrentClipName);
                Assert.False(slash.gameObject.activeSelf);
                Assert.Same(material, body.GetTransform().GetComponent<SpriteRenderer>().sharedMaterial);
                Assert.Equal(Color.white, tint.color);
                Assert.Equal(Color.white, shadow.color);
                Assert.All(flags, f => Assert.Equal(1f, f.color.a));

                // At 96 frames the atmosphere time is back at the 0.25 it found.
                host.RunFrames(30);
                Assert.Equal(0.25f, Atmosphere.time);
            }
        }

        /// <summary>
        /// While Active, a trail leaves copies of its parent's sprite under a shared
        /// GlobalGhostParent, and they fade once it is off.
        /// </summary>
        [Fact]
        public void GhostTrail_LeavesFadingCopiesWhileActive()
        {
            using (var host = new GameHost())
            {
                var hero = new GameObject("Hero");
                var sprite = hero.AddComponent<SpriteRenderer>();
                sprite.sprite = Sprites()[0];
                var trail = Part(hero, "Trail").AddComponent<GhostTrailRenderer>();
                // A trail on another object that is never made active; the empty root shows it
                // adds nothing.
                var idle = Part(new GameObject("Scout", typeof(SpriteRenderer)), "Trail").AddComponent<GhostTrailRenderer>();
                host.RunFrames(1);
                // The shared root exists after one frame but holds no ghosts while no trail is
                // active.
                var root = GameObject.Find("GlobalGhostParent").transform;
                Assert.Equal(0, root.childCount);

                trail.Active = true;
                // The hero moves one unit a frame for 30 frames, so ghosts left on different
                // frames have different x.
                for (var i = 0; i < 30; i++)
                {
                    hero.transform.position += Vector3.right;
                    host.RunFrames(1);
                }
                var ghosts = root.GetComponentsInChildren<SpriteRenderer>();
                // Between 5 and 8 ghosts are left after 30 frames, the older ones having faded out
                // of the active set.
                Assert.InRange(ghosts.Length, 5, 8);
                Assert.All(ghosts, g => Assert.Same(sprite.sprite, g.sprite));
                Assert.All(ghosts, g => Assert.InRange(g.color.a, 0.01f, 1f));
                Assert.All(ghosts, g => Assert.Equal(0.05f, g.transform.position.z));
                Assert.Equal(ghosts.Length, ghosts.Select(g => g.transform.position.x).Distinct().Count());
                Assert.All(ghosts, g => Assert.Equal("Ghost Sprite Trail", g.name));

                trail.Active = false;
                host.RunFrames(25);
                // GetComponentsInChildren skips inactive objects. An empty result while childCount
                // stays at least the old number means faded ghosts are kept inactive under the
                // root, not destroyed.
                Assert.Empty(root.GetComponentsInChildren<SpriteRenderer>());
                Assert.True(root.childCount >= ghosts.Length);
                // Destroying the trail clears its kept ghosts from the root within a frame.
                Object.Destroy(trail.gameObject);
                host.RunFrames(1);
                Assert.Equal(0, root.childCount);
            }
        }

        /// <summary>
        /// The toggle reads EnableBlood when its object is created or enabled.
        /// </summary>
        [Fact]
        public void BloodToggle_ShowsOrHidesItsObjectFromThePreference()
        {
            using (var host = new GameHost())
            {
                var settings = host.Resolve<IClientSettings>();
                var splash = new GameObject("Splash", typeof(BloodToggleBehaviour));
                Assert.True(splash.activeSelf);

                settings.EnableBlood = false;
                // Created after the setting is off, the pool hides itself at once.
                var pool = new GameObject("Pool", typeof(BloodToggleBehaviour));
                // The splash is cycled off and on so its check runs again under the new setting.
                splash.SetActive(false);
                splash.SetActive(true);
                Assert.False(splash.activeSelf);
                Assert.False(pool.activeSelf);

                settings.EnableBlood = true;
                splash.SetActive(true);
                Assert.True(splash.activeSelf);
            }
        }

        /// <summary>
        /// The glow follows attack with a 0.2 s (12 frame) delay and a 0.1 s (6 frame) fade. The 34
        /// and 54 frame checks bracket 48 = 30 + 12 + 6: the 30 frames attack takes, plus delay and
        /// fade.
        /// </summary>
        [Fact]
        public void AnimationTriggers_WaitTheirDelayStopInstantlyAndLetGoWhenDestroyed()
        {
            using (var host = new GameHost())
            {
                var unit = Unit();
                var glow = Part(unit, "Glow").AddComponent<SpriteRenderer>();
                glow.color = Color.clear;
                var trigger = Add<FadeOutAnimationTrigger>(glow.gameObject,
                    "{\"_type\":1,\"_stopMode\":2,\"_ids\":[\"attack\"],\"_start\":{\"Delay\":0.2,\"Duration\":0.1}}");
                unit.SetActive(true);
                var animator = unit.GetComponent<SpriteAnimator>();
                animator.Play("attack");
                host.RunFrames(34);
                Assert.Equal(0f, glow.color.a);
                host.RunFrames(20);
                Assert.True(glow.color.a >= 1f);

                // "idle" ends two frames later: not one of its clips, so the glow goes at once.
                animator.Play("idle");
                host.RunFrames(2);
                Assert.Equal(0f, glow.color.a);

                // Once the trigger is destroyed, the animator's clips no longer reach the glow, so
                // a full attack leaves it dark.
                Object.Destroy(trigger);
                host.RunFrames(1);
                animator.Play("attack");
                host.RunFrames(60);
                Assert.Equal(0f, glow.color.a);

                // "land" comes 10 frames after "hit", while the start still waits its delay: the stop cancels it.
                var flash = Part(unit, "Flash").AddComponent<SpriteRenderer>();
                flash.color = Color.clear;
                // Switched off before the trigger is added, as the unit is already active and the
                // trigger would otherwise run its enable code before the JSON is in.
                flash.gameObject.SetActive(false);
                Add<FadeOutAnimationTrigger>(flash.gameObject, "{\"_type\":2,\"_stopMode\":2,\"_ids\":[\"hit\"],\"_start\":{\"Delay\":0.2,\"Duration\":0.1}}");
                flash.gameObject.SetActive(true);
                animator.Play("attack");
                host.RunFrames(25);
                // Stopping at frame 25 falls after "hit" at 10 and "land" at 20. The 30 further
                // frames would cover the delay and fade had the start not been cancelled.
                animator.Stop();
                host.RunFrames(30);
                Assert.Equal(0f, flash.color.a);
            }
        }

        /// <summary>
        /// The attack feedback plays its clip and then the post-animation "cheer", while a glow
        /// trigger watches attack.
        /// </summary>
        [Fact]
        public void SpriteAnimatorFeedback_GoesOnOnlyFromItsOwnClipAndFromItsFirstFrame()
        {
            using (var host = new GameHost())
            {
                var troop = Unit();
                var feedbacks = troop.AddComponent<MMFeedbacks>();
                Add<MMFeedbackSpriteAnimator>(troop, "{\"_animationName\":\"attack\",\"_setPostAnimation\":true,\"_postAnimationName\":\"cheer\"}");
                var glow = Part(troop, "Glow").AddComponent<SpriteRenderer>();
                glow.color = Color.clear;
                Add<FadeOutAnimationTrigger>(glow.gameObject, "{\"_type\":1,\"_ids\":[\"attack\"],\"_start\":{\"Duration\":0.1}}");
                troop.SetActive(true);
                var animator = troop.GetComponent<SpriteAnimator>();
                var completed = new System.Collections.Generic.List<string>();
                // Records each completed clip name; Single checks that attack completed exactly
                // once.
                animator.OnAnimationCompleted += completed.Add;

                feedbacks.PlayFeedbacks();
                // After 35 frames, attack's 30 have ended and cheer has run 5, still within its
                // first clip frame of 10 engine frames. The glow is part-way into its 6-frame
                // fade.
                host.RunFrames(35);
                Assert.Equal("attack", completed.Single());
                Assert.Equal("cheer", animator.CurrentClipName);
                Assert.Equal(0, animator.CurrentFrameIndex);
                Assert.True(glow.color.a > 0f);

                // A clip the game plays meanwhile is left alone.
                animator.Play("walk");
                host.RunFrames(10);
                Assert.Equal("walk", animator.CurrentClipName);
            }
        }

        /// <summary>
        /// No frame runs between StopFeedbacks and the checks, so everything is put back
        /// synchronously.
        /// </summary>
        [Fact]
        public void Feedbacks_StopPutsTheirTargetsBackEvenWithoutAnAnimator()
        {
            using (var host = new GameHost())
            {
                var troop = Unit();
                var feedbacks = troop.AddComponent<MMFeedbacks>();
                Add<MMFeedbackSpriteAnimator>(troop, "{\"_animationName\":\"attack\"}");
                var slash = SimpleAnimator(Part(troop, "Slash"));
                Set(Add<MMFeedbackSimpleSpriteAnimator>(troop, "{\"_animationName\":\"attack\"}"), "_spriteAnimatorTarget", slash);
                var flash = new Material(Shader.Find("Sprites/Default"));
                Set(Add<MMFeedbackSpriteMaterial>(troop, "{\"_looping\":true}"), "_material", flash);
                var tint = Part(troop, "Tint").AddComponent<SpriteRenderer>();
                var color = Add<MMFeedbackSpriteColor>(troop, "{}");
                Set(color, "_spriteTarget", tint);
                Set(color, "_gradient", Gradient(Color.red, Color.white));
                troop.SetActive(true);
                var animator = troop.GetComponent<SpriteAnimator>();
                var body = animator.GetLayer("Sprite").GetTransform().GetComponent<SpriteRenderer>();
                var material = body.sharedMaterial;

                feedbacks.PlayFeedbacks();
                host.RunFrames(30);
                Assert.Same(flash, body.sharedMaterial);
                feedbacks.StopFeedbacks();
                Assert.Equal("idle", animator.CurrentClipName);
                Assert.False(slash.gameObject.activeSelf);
                Assert.Same(material, body.sharedMaterial);
                // The tint is left at red, the gradient's first key, not at the renderer's white
                // start.
                Assert.Equal(Color.red, tint.color);

                // A target with no sprite animator, such as a spot on the ground.
                var spot = new GameObject("Spot");
                var spotFeedbacks = spot.AddComponent<MMFeedbacks>();
                Set(spot.AddComponent<MMFeedbackSpriteMaterial>(), "_material", flash);
                spotFeedbacks.PlayFeedbacks();
                spotFeedbacks.StopFeedbacks();
                spotFeedbacks.ResetFeedbacks();
            }
        }

        /// <summary>
        /// Covers three ways back: a full run, ResetFeedbacks mid-shake, and destroying the troop
        /// while the time is changed.
        /// </summary>
        [Fact]
        public void ShakeAndAtmosphere_PlayAgainAndRestoreOnlyWhatTheyChanged()
        {
            using (var host = new GameHost())
            {
                Atmosphere.time = 0.6f;
                var troop = new GameObject("Troop");
                troop.transform.localPosition = Vector3.one;
                var feedbacks = troop.AddComponent<MMFeedbacks>();
                troop.AddComponent<MMFeedbackShakeTransform>();
                Add<MMFeedbackLavaAtmosphere>(troop, "{\"_targetTimeOfDay\":0.1}");
                feedbacks.PlayFeedbacks();
                // 90 frames is long enough for both feedbacks to finish and return position and
                // time.
                host.RunFrames(90);
                Assert.Equal(Vector3.one, troop.transform.localPosition);
                Assert.Equal(0.6f, Atmosphere.time);

                feedbacks.PlayFeedbacks();
                host.RunFrames(2);
                Assert.NotEqual(Vector3.one, troop.transform.localPosition);
                // Reset restores both at once, with no frame run.
                feedbacks.ResetFeedbacks();
                Assert.Equal(Vector3.one, troop.transform.localPosition);
                Assert.Equal(0.6f, Atmosphere.time);
                feedbacks.PlayFeedbacks();
                host.RunFrames(20);
                Assert.Equal(0.1f, Atmosphere.time);
                // Destroying the troop while the time sits at 0.1 puts 0.6 back within a frame.
                Object.Destroy(troop);
                host.RunFrames(1);
                Assert.Equal(0.6f, Atmosphere.time);

                // Destroyed unplayed, as an effect that never showed: the time of day stays.
                var effect = new GameObject("Effect", typeof(MMFeedbacks), typeof(MMFeedbackLavaAtmosphere));
                Object.Destroy(effect);
                host.RunFrames(1);
                Assert.Equal(0.6f, Atmosphere.time);
            }
        }
    }
}
