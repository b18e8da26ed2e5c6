/*
 * Tests the game's sound side inside a GameHost: bank loading that holds the scene-loading waiter,
 * the audio listener following a target or the camera, ambience components posting and stopping
 * their events, and feedback components posting events when MMFeedbacks play. Each test builds its
 * own host in a using block and advances it with RunFrames. It then compares the outcome with the
 * Unity log lines that Logs captured. The small static helpers build the manifest, loaders,
 * camera, heroes, ambience and feedback objects. Ended reduces the end-of-event callback lines to
 * bare event names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fennelia.Sound;
using Host;
using MoreMountains.Feedbacks;
using SongsOfConquest;
using SongsOfConquest.Client;
using SongsOfConquest.Client.Audio;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Client.View.Effects;
using SongsOfConquest.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Every test makes its hosts inside one BootTest lifetime, so a setting saved by one host is
    /// seen by a later host in the same test but never by another test.
    /// </summary>
    public class AudioTests : BootTest
    {
        // A second bank; the game's generated enum names only Init.
        private const SoundBankType Music = (SoundBankType)2;

        /// <summary>
        /// The messages logged while it lives, as "Type: message".
        /// </summary>
        private sealed class Logs : List<string>, IDisposable
        {
            /// <summary>
            /// Only messages logged after construction are kept. Because Logs is declared after the
            /// host in each using pair, it is disposed first, so messages from the host's own
            /// teardown are not collected.
            /// </summary>
            public Logs() => Application.logMessageReceived += Collect;

            /// <summary>
            /// The stack trace is dropped, so a warning reads, for example, "Warning: Wwise
            /// SoundBank of type 2 is not loaded! Cannot unload".
            /// </summary>
            private void Collect(string message, string stackTrace, LogType type) => Add($"{type}: {message}");

            /// <summary>
            /// Unsubscribing here matters: the handler is static, and a Logs left subscribed would
            /// keep collecting into later tests.
            /// </summary>
            public void Dispose() => Application.logMessageReceived -= Collect;
        }

        // A loader over a manifest of the given banks, ids from 1.
        private static IWwiseSoundBankLoader Loader(GameHost host, params string[] banks)
        {
            var manifest = ScriptableObject.CreateInstance<WwiseSoundBankManifest>();
            // The ids follow the argument order from 1. With ("Init", "Music"), the second bank
            // gets id 2, the same value as the Music constant above.
            var objects = banks.Select((name, i) => $"{{\"_id\":{i + 1},\"_bank\":{{\"Name\":\"{name}\"}}}}");
            // The entries are wrapped as the manifest's _objects array and written into the
            // freshly created ScriptableObject.
            JsonUtility.FromJsonOverwrite($"{{\"_objects\":[{string.Join(",", objects)}]}}", manifest);
            // The manifest is passed explicitly; the container injects everything else the loader
            // needs.
            return host.Container.Instantiate<WwiseSoundBankLoader>(new object[] { manifest });
        }

        /// <summary>
        /// Creating the scene loader is enough to register its banks with the waiter, as the
        /// loading message read straight after construction shows.
        /// </summary>
        private static SoundBankSceneLoader Scene(GameHost host, IWwiseSoundBankLoader loader, params SoundBankType[] banks) =>
            host.Container.Instantiate<SoundBankSceneLoader>(new object[]
                { new SoundBankSceneLoader.Settings { BanksToLoad = banks.ToList() }, loader });

        [Fact]
        public void SoundBanks_TheScenesBanksHoldTheWaiterUntilLoadedAndUnloadAtTeardown()
        {
            using (var host = new GameHost())
            using (var logs = new Logs())
            {
                var loader = Loader(host, "Init", "Music");
                var waiter = host.Resolve<ISceneLoadingWaiter>();
                var scene = Scene(host, loader, SoundBankType.Init, Music);
                var goesOn = false;
                // The callback runs only once every registered loading job has finished.
                waiter.Wait(() => goesOn = true);
                Assert.Equal(new[] { "Loading Sound Banks" }, waiter.GetLoadingMessages());
                // Loading takes two frames here: after the first the waiter still holds, after the
                // second it lets the scene go on.
                host.RunFrames(1);
                Assert.False(goesOn);
                host.RunFrames(1);
                Assert.True(goesOn);

                // A second scene names a bank already loaded: a warning, and nothing to wait for.
                Scene(host, loader, Music);
                // The repeated Music load only logs a warning and registers nothing with the
                // waiter.
                Assert.Empty(waiter.GetLoadingMessages());
                // Disposing unloads Init and Music. The second unload of Music therefore finds
                // nothing and warns. The bank appears as "type 2" because the enum has no name for
                // that value.
                scene.Dispose();
                loader.UnloadBank(Music);
                Assert.Equal(new[]
                {
                    "Warning: Wwise SoundBank of type 2 is already loaded!",
                    "Warning: Wwise SoundBank of type 2 is not loaded! Cannot unload"
                }, logs);
            }
        }

        [Fact]
        public void SoundBanks_SameBankTwiceInFlightFailedBanksAndNoWwise_LetTheSceneGoOn()
        {
            using (var host = new GameHost())
            using (var logs = new Logs())
            {
                // The start's own scene names no banks, so it holds nothing.
                Assert.Empty(host.Resolve<ISceneLoadingWaiter>().GetLoadingMessages());
                // The host's own manifest knows only Init, and asking it for id 2 throws.
                var manifest = host.Resolve<IWwiseSoundBankManifest>();
                Assert.Equal("Init", manifest.GetBank((ushort)SoundBankType.Init).Name);
                Assert.Throws<InvalidOperationException>(() => manifest.GetBank(2));

                // Two scenes name Init in one frame; the Music bank has no name, so it fails to load.
                var loader = Loader(host, "Init", "");
                var waiter = host.Resolve<ISceneLoadingWaiter>();
                // Both this scene and the next one ask for Init before either load has finished.
                var project = Scene(host, loader, SoundBankType.Init);
                var scene = Scene(host, loader, SoundBankType.Init, Music);
                var goesOn = false;
                waiter.Wait(() => goesOn = true);
                // The failed Music load does not block: two frames still release the waiter.
                host.RunFrames(2);
                Assert.True(goesOn);
                // scene.Dispose unloads Init and warns for the never-loaded Music. project.Dispose
                // then finds Init already gone and warns as well, so a bank named by two scenes is
                // dropped by the first unload.
                scene.Dispose();
                project.Dispose();
                Assert.Equal(new[]
                {
                    "Error: Wwise SoundBank of 2 could not be loaded!",
                    "Warning: Wwise SoundBank of type 2 is not loaded! Cannot unload",
                    "Warning: Wwise SoundBank of type Init is not loaded! Cannot unload"
                }, logs);

                // Without Wwise nothing loads and the scene goes on at once.
                Scene(host, host.Container.Instantiate<NoWwiseSoundBankLoader>(), SoundBankType.Init, Music);
                // The no-Wwise loader registers no loading job, so there is no message.
                Assert.Empty(waiter.GetLoadingMessages());
            }
        }

        /// <summary>
        /// The object stays inactive until the private canvas is set, so the wrapper's enable logic
        /// only runs once its fields are in place; injection comes last.
        /// </summary>
        private static CinemachineCameraBrainWrapper Camera(GameHost host, Vector3 position, Quaternion rotation)
        {
            var camera = new GameObject("Camera");
            camera.SetActive(false);
            camera.transform.position = position;
            camera.transform.rotation = rotation;
            var wrapper = camera.AddComponent<CinemachineCameraBrainWrapper>();
            // _canvas is private and is set by reflection on the live component.
            typeof(CinemachineCameraBrainWrapper).GetField("_canvas", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(wrapper, new GameObject("Fade", typeof(Canvas)).GetComponent<Canvas>());
            camera.SetActive(true);
            host.Container.Inject(wrapper);
            return wrapper;
        }

        /// <summary>
        /// UnityTransform is the component form of ITransform, so the hero can be handed to
        /// SetFollowTransform.
        /// </summary>
        private static ITransform Hero(Vector3 position)
        {
            var hero = new GameObject("Hero").AddComponent<UnityTransform>();
            hero.Position = position;
            return hero;
        }

        [Fact]
        public void Listener_FollowsTheTargetOrTheCameraCentreAndShowsItsMarker()
        {
            using (var host = new GameHost())
            {
                var listener = host.Resolve<IAudioListenerController>();
                var camera = Camera(host, new Vector3(2, 10.2f, -3), Quaternion.Euler(30, 0, 0));
                var changes = 0;
                // Counts every follow-target change, including the change to null.
                listener.OnFollowTransformChanged += () => changes++;
                host.RunFrames(1);
                // With no target, the listener sits five units along the camera's forward
                // direction. At a 30° pitch that is 2.5 down and 2.5·√3 ahead, which gives (2,
                // 7.7, -3 + 4.33).
                Assert.True(new Vector3(2, 7.7f, -3 + 2.5f * Mathf.Sqrt(3)) == listener.ListenerTransform.Position);
                // 7.7 above the ground, half a unit down per step: 16 steps.
                Assert.Equal(16f, listener.GetDistanceToGround(), 3);

                var knight = Hero(new Vector3(5, 0, 5));
                var archer = Hero(new Vector3(-1, 0, 8));
                listener.SetFollowTransform(knight);
                listener.SetFollowTransform(archer);
                // Setting the same transform again raises no event. Knight, archer and null below
                // make three changes.
                listener.SetFollowTransform(archer);
                host.RunFrames(1);
                // A followed target is matched exactly, with no offset.
                Assert.Equal(new Vector3(-1, 0, 8), listener.ListenerTransform.Position);
                listener.SetFollowTransform(null);
                // Moving the camera through the wrapper shifts the listener on the next frame.
                camera.Position = new Vector3(0, 20, 0);
                host.RunFrames(1);
                // Again five units along the 30° view: 20 − 2.5 = 17.5 high and 2.5·√3 ahead of
                // the origin.
                Assert.True(new Vector3(0, 17.5f, 2.5f * Mathf.Sqrt(3)) == listener.ListenerTransform.Position);
                Assert.Equal(3, changes);
                // Looking level, the view never meets the ground.
                camera.transform.rotation = Quaternion.identity;
                Assert.Equal(0f, listener.GetDistanceToGround());

                // The marker is a child of the listener's transform, so it moves with it.
                var marker = listener.DebugSpriteRenderer.gameObject;
                Assert.Same(listener.ListenerTransform.MonoTransform, marker.transform.parent);
                Assert.False(marker.activeSelf);
                // The setting takes effect at once, without a frame.
                host.Resolve<IClientSettings>().Debug.ShowAudioListener = true;
                Assert.True(marker.activeSelf);
            }
        }

        [Fact]
        public void Listener_WithoutCameraStays_AndTheSavedMarkerSettingShowsAtTheNextStart()
        {
            using (var host = new GameHost())
            {
                var listener = host.Resolve<IAudioListenerController>();
                // With no camera in the world, the update leaves a hand-set position alone.
                listener.ListenerTransform.Position = new Vector3(1, 2, 3);
                host.RunFrames(1);
                Assert.Equal(new Vector3(1, 2, 3), listener.ListenerTransform.Position);
                Assert.Equal(0f, listener.GetDistanceToGround());
                // The setting is saved under the test's data path, which the second host below
                // reads.
                host.Resolve<IClientSettings>().Debug.ShowAudioListener = true;
            }

            using (var host = new GameHost())
            {
                // The saved flag is applied at start-up, so the marker is already active.
                Assert.True(host.Resolve<IAudioListenerController>().DebugSpriteRenderer.gameObject.activeSelf);
            }
        }

        /// <summary>
        /// The object is inactive while soundKey is set, so the component's enable hook posts the
        /// right key when the object is activated.
        /// </summary>
        private static GameObject Ambience(string name, string key)
        {
            var ambience = new GameObject(name);
            ambience.SetActive(false);
            ambience.AddComponent<AmbienceAudioBehavior>().soundKey = key;
            ambience.SetActive(true);
            return ambience;
        }

        [Fact]
        public void Ambience_PostsItsKeyOnEnableAndStopsItOnDisable()
        {
            using (var host = new GameHost())
            using (var logs = new Logs())
            {
                // Without extensive logs, the post and stop lines below are not written.
                host.Resolve<IClientSettings>().Debug.ShowExtensiveWWiseLogs = true;
                var forest = Ambience("Forest Birds", "Play_Forest");
                var sea = Ambience("Sea", "Play_Sea");
                // An empty key still posts, and the log shows an empty event name.
                var cave = Ambience("Cave", "");
                // Disabling Forest logs a stop line, but Cave, with its empty key, logs none.
                forest.SetActive(false);
                cave.SetActive(false);
                // One frame lets the Sea event end, and its end-of-event callback is logged.
                host.RunFrames(1);
                // The sea's event has ended: nothing left to stop.
                sea.SetActive(false);

                Assert.Equal(new[]
                {
                    "Log: Posting WWise Event:Play_Forest. GameObject:Forest Birds",
                    "Log: Posting WWise Event:Play_Sea. GameObject:Sea",
                    "Log: Posting WWise Event:. GameObject:Cave",
                    "Log: Stopping WWise Event:Play_Forest. GameObject:Forest_Birds"
                }, logs.Take(4));
                Assert.StartsWith("Log: AkCallbackManager: AK_EndOfEvent for Play_Sea", logs.Last());
                // Five lines in all: the four above plus the Sea end callback.
                Assert.Equal(5, logs.Count);
            }
        }

        /// <summary>
        /// When target is null, the feedback is expected to fall back to its owner once played.
        /// </summary>
        private static MMFeedbackWwiseSound Feedback(GameObject owner, string eventName, GameObject target = null)
        {
            var feedback = owner.AddComponent<MMFeedbackWwiseSound>();
            feedback.EventName = eventName;
            feedback.Target = target;
            return feedback;
        }

        /// <summary>
        /// Each line is cut before " (playing id" and stripped of the callback prefix, so "Log:
        /// AkCallbackManager: AK_EndOfEvent for Play_Hit (playing id …)" becomes "Play_Hit". Other
        /// lines pass through unchanged and would spoil the comparison.
        /// </summary>
        private static IEnumerable<string> Ended(Logs logs) =>
            logs.Select(l => l.Split(" (playing id")[0].Replace("Log: AkCallbackManager: AK_EndOfEvent for ", ""));

        [Fact]
        public void FeedbackSound_PostsItsEventWhenTheFeedbacksPlay()
        {
            using (var host = new GameHost())
            using (var logs = new Logs())
            {
                host.Resolve<IClientSettings>().Debug.ShowExtensiveWWiseLogs = true;
                var spell = new GameObject("Spell");
                var target = new GameObject("Target");
                var feedbacks = spell.AddComponent<MMFeedbacks>();
                Feedback(spell, "Play_Hit", target);
                // No target set: the owner plays it.
                var whoosh = Feedback(spell, "Play_Whoosh");
                // Playing posts both events; the following frame lets them end, so their callbacks
                // are logged.
                feedbacks.PlayFeedbacks();
                host.RunFrames(1);

                Assert.Equal(new[] { "Play_Hit", "Play_Whoosh" }, Ended(logs));
                // Playing filled in the missing target with the owner.
                Assert.Same(spell, whoosh.Target);
                // Each object an event is posted on receives an AkGameObj.
                Assert.NotNull(target.GetComponent<AkGameObj>());
                Assert.NotNull(spell.GetComponent<AkGameObj>());
            }
        }

        [Fact]
        public void FeedbackSound_WithoutAnEventPostsNothingAndEachPlayPostsAgain()
        {
            using (var host = new GameHost())
            using (var logs = new Logs())
            {
                host.Resolve<IClientSettings>().Debug.ShowExtensiveWWiseLogs = true;
                var spell = new GameObject("Spell");
                var feedbacks = spell.AddComponent<MMFeedbacks>();
                // An empty event name posts nothing, so only Play_Hit ends.
                Feedback(spell, "");
                Feedback(spell, "Play_Hit");
                feedbacks.PlayFeedbacks();
                host.RunFrames(1);
                // A second play posts again, so Play_Hit ends twice.
                feedbacks.PlayFeedbacks();
                host.RunFrames(1);

                Assert.Equal(new[] { "Play_Hit", "Play_Hit" }, Ended(logs));
            }
        }
    }
}
