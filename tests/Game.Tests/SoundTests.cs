/*
 * Exercises the sound manager against the Wwise engine in a booted GameHost: volumes, posted
 * events, switches, states, RTPCs, logging, background audio, the pooled emitter objects and their
 * debug markers. Rtpc reads a parameter straight back from AkSoundEngine, and Collect gathers the
 * log messages raised while an action runs. Most checks compare what the manager was told with
 * what the engine or the log then shows. Several tests boot a second host to check that a value
 * written under the first is applied again at start.
 */
using System.Collections.Generic;
using Fennelia.Sound;
using Fennelia.Utilities;
using Host;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.Client.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SoundTests : BootTest
    {
        private static float Rtpc(string name, GameObject target = null)
        {
            // A query with no target and a query on a target object pass different value kinds by
            // reference. The engine's result code is not checked here.
            int type = target == null ? 1 : 2;
            AkSoundEngine.GetRTPCValue(name, target, 0, out float value, ref type);
            return value;
        }

        private static List<string> Collect(System.Action action)
        {
            var logs = new List<string>();
            LogCallback collect = (message, _, type) => logs.Add(message);
            // The handler is attached only for the duration of the action, so messages from other
            // code are not collected.
            Application.logMessageReceived += collect;
            action();
            Application.logMessageReceived -= collect;
            return logs;
        }

        [Fact]
        public void Volumes_AreWwiseRtpcsSavedAndRestoredAtTheNextStart()
        {
            using (var host = new GameHost())
            {
                var sound = host.Resolve<ISoundManager>();
                // Master volume is read back through the manager. The music category volume is
                // checked on the engine as the MusicVolume RTPC and in player prefs under a key
                // built from the category name.
                sound.SetMasterVolume(0.8f);
                sound.SetCategoryVolume(WWiseSoundCategory.MusicVolume, 0.4f);

                Assert.Equal(0.8f, sound.GetMasterVolume());
                Assert.Equal(0.4f, Rtpc("MusicVolume"));
                Assert.Equal(0.4f, host.Resolve<IPlayerPrefs>().GetFloat("StoredCategoryVolume_MusicVolume"));
            }

            using (var host = new GameHost())
            {
                // On the second start the saved values are pushed back to the engine and can be
                // read from the manager.
                Assert.Equal(0.8f, Rtpc("MasterVolume"));
                Assert.Equal(0.4f, host.Resolve<ISoundManager>().GetCategoryVolume(WWiseSoundCategory.MusicVolume));
                // Never saved: not pushed, so the engine keeps its own value.
                int type = 1;
                Assert.Equal(AKRESULT.AK_Fail, AkSoundEngine.GetRTPCValue("SFXVolume", null, 0, out _, ref type));
            }
        }

        [Fact]
        public void Events_PostedOnAnObjectAtAPositionOrPooled_ReachWwiseAndEnd()
        {
            using (var host = new GameHost())
            {
                var sound = host.Resolve<ISoundManager>();
                var hero = new GameObject("Hero (1)/Sword");
                // These are the three ways to post an event: on a given object, at a world
                // position, and with neither, in which case the manager supplies the object.
                var onHero = sound.PostEvent("Play_Sword", hero);
                var atPoint = sound.PostEvent("Play_Horn", new Vector3(3, 0, 2));
                var pooled = sound.PostEvent("Play_Click");

                Assert.True(onHero.IsActive && atPoint.IsActive && pooled.IsActive);
                // Posting on the object renames it, turning spaces into underscores and the slash
                // into x, and adds an AkGameObj.
                Assert.Equal("Hero_(1)xSword", hero.name);
                Assert.NotNull(hero.GetComponent<AkGameObj>());
                Assert.Equal(new Vector3(3, 0, 2), atPoint.GameObject.transform.position);
                // The positional and pooled posts get separate emitter objects, and the positional
                // one is placed at the given point.
                Assert.NotSame(atPoint.GameObject, pooled.GameObject);

                onHero.Pause();
                Assert.True(onHero.IsPaused);
                // Two frames end the two unpaused events but not the paused one. After Resume, one
                // more frame ends it and it is no longer active.
                host.RunFrames(2);
                Assert.True(atPoint.EndOfEvent.IsCompleted && pooled.EndOfEvent.IsCompleted);
                Assert.False(onHero.EndOfEvent.IsCompleted);
                onHero.Resume();
                host.RunFrames(1);
                Assert.True(onHero.EndOfEvent.IsCompleted);
                Assert.False(onHero.IsActive);

                // An empty key: Wwise refuses it and the controller ends at once.
                var empty = sound.PostEvent("", hero);
                Assert.False(empty.IsActive);
                Assert.True(empty.EndOfEvent.IsCompleted);
            }
        }

        [Fact]
        public void SwitchesStatesRtpcsAndStopAll_ReachWwise()
        {
            using (var host = new GameHost())
            {
                var sound = host.Resolve<ISoundManager>();
                var unit = new GameObject("Unit");
                // Setting a switch or an RTPC on a plain object registers it with Wwise by adding
                // an AkGameObj. The state is global and takes no object.
                sound.SetSwitch("Footsteps", "Grass", unit);
                sound.SetRTPCValue("Speed", 2f, unit);
                sound.SetState("Weather", "Rain");

                Assert.NotNull(unit.GetComponent<AkGameObj>());
                AkSoundEngine.GetSwitch("Footsteps", unit, out uint footsteps);
                // Wwise reports switches and states as IDs, so the expected names are converted
                // with GetIDFromString.
                Assert.Equal(AkSoundEngine.GetIDFromString("Grass"), footsteps);
                Assert.Equal(2f, Rtpc("Speed", unit));
                AkSoundEngine.GetState("Weather", out uint weather);
                Assert.Equal(AkSoundEngine.GetIDFromString("Rain"), weather);

                var paused = sound.PostEvent("Play_Loop", unit);
                var stopped = sound.PostEvent("Play_Drum", unit);
                paused.Pause();
                // Stop completes EndOfEvent at once, with no frame run. The paused event stays
                // unfinished through three frames until StopAll ends it and clears its paused
                // flag.
                stopped.Stop();
                Assert.True(stopped.EndOfEvent.IsCompleted);
                host.RunFrames(3);
                Assert.False(paused.EndOfEvent.IsCompleted);
                sound.StopAll();
                host.RunFrames(1);
                Assert.True(paused.EndOfEvent.IsCompleted);
                Assert.False(paused.IsPaused);
            }
        }

        [Fact]
        public void LoggingAndBackgroundAudio_FollowClientSettings()
        {
            using (var host = new GameHost())
            {
                var settings = host.Resolve<IClientSettings>();
                // Both start off: extensive Wwise logging, and suspending audio when focus is
                // lost.
                Assert.False(SoundManager.IsWwiseLoggingEnabled);
                Assert.False(AkWwiseInitializationSettings.Instance.SuspendAudioDuringFocusLoss);

                // Turning off background sound changes the Wwise initialization settings at once:
                // audio is suspended and not rendered while focus is lost.
                settings.EnableSoundInBackground = false;
                Assert.True(AkWwiseInitializationSettings.Instance.SuspendAudioDuringFocusLoss);
                Assert.False(AkWwiseInitializationSettings.Instance.RenderDuringFocusLoss);
                // The logging setting takes effect at the next start, and the second host has it
                // on.
                settings.Debug.ShowExtensiveWWiseLogs = true;
            }

            using (var host = new GameHost())
            {
                Assert.True(SoundManager.IsWwiseLoggingEnabled);
                var logs = Collect(() =>
                {
                    host.Resolve<ISoundManager>().PostEvent("Play_Click", new GameObject("Emitter"));
                    host.RunFrames(1);
                });
                // With logging on, both the post and the end-of-event callback are logged within
                // one frame.
                Assert.Contains("Posting WWise Event:Play_Click. GameObject:Emitter", logs);
                Assert.Contains(logs, l => l.StartsWith("AkCallbackManager: AK_EndOfEvent for Play_Click"));
            }
        }

        [Fact]
        public void EmitterPool_GivesEmittersAndTakesBackFinishedOnesOnItsTimer()
        {
            using (var host = new GameHost())
            {
                var sound = host.Resolve<ISoundManager>();
                var atPoint = sound.PostEvent("Play_Horn", new Vector3(1, 2, 0));
                var flat = sound.PostEvent("Play_Click");
                var kept = sound.PostEvent("Play_Loop");
                // kept is paused, so its event does not finish and its emitter stays out of the
                // pool.
                kept.Pause();
                var emitter = atPoint.GameObject;
                // Emitters in use sit under one parent object and are named after their event.
                Assert.Equal("WWise Event Controllers", emitter.transform.parent.name);
                Assert.StartsWith("Event Controller_Play_Horn_[", emitter.name);

                // Finished emitters are taken back after more than 175 frames and no later than
                // 185. They are then deactivated and renamed as pooled, and their controllers are
                // disposed, while the paused event keeps its emitter active.
                host.RunFrames(175);
                Assert.True(emitter.activeSelf);
                host.RunFrames(10);
                Assert.False(emitter.activeSelf || flat.GameObject.activeSelf);
                Assert.Equal("Event Controller - Pooled", emitter.name);
                Assert.True(atPoint.IsDisposed && flat.IsDisposed);
                Assert.True(kept.GameObject.activeSelf);
                Assert.False(kept.IsDisposed);
                // The caller kept a controller that the pool took back.
                Assert.Contains("Play_Horn has been disposed! Cannot pause the event!", Collect(atPoint.Pause));

                // The emitter comes back for a sound without a position, at no position.
                var reused = sound.PostEvent("Play_Bell");
                // A later post without a position reuses the same emitter, reset to the origin
                // rather than left at (1,2,0).
                Assert.Same(emitter, reused.GameObject);
                Assert.True(reused.IsActive);
                Assert.Equal(Vector3.zero, emitter.transform.position);
            }
        }

        [Fact]
        public void EmitterMarkers_ShowTheKeyAtTheEmitterWhenAudioEmittersAreShown()
        {
            using (var host = new GameHost())
            {
                var sound = host.Resolve<ISoundManager>();
                var listener = GameObject.Find("AudioListener");
                // The listener is moved off the origin to (0,0,-10), and the marker for the
                // positionless event is later found at that point.
                listener.transform.position = new Vector3(0, 0, -10);
                // With ShowAudioEmitters on, each posted event gets a marker object named after
                // its key.
                host.Resolve<IClientSettings>().Debug.ShowAudioEmitters = true;
                sound.PostEvent("Play_Horn", new Vector3(4, 1, 0));
                sound.PostEvent("Play_Click");

                var horn = GameObject.Find("Event Controller DEBUG BEHAVIOR - Play_Horn");
                Assert.Equal(new Vector3(4, 1, 0), horn.transform.position);
                // The marker shows the key in white rich text at the emitter's position.
                Assert.Equal("<color=#FFFFFF>Play_Horn</color>", horn.GetComponentInChildren<UITextMesh>().Text);
                // A pooled emitter with no position: the marker sits at the listener and names the emitter.
                var click = GameObject.Find("Event Controller DEBUG BEHAVIOR - Play_Click");
                Assert.Equal(listener.transform.position, click.transform.position);
                Assert.Equal("<color=#FFFFFF>Play_Click</color> (2DxSound)", click.GetComponentInChildren<UITextMesh>().Text);

                host.RunFrames(1);
                // One frame later, both markers are inactive.
                Assert.False(horn.activeSelf || click.activeSelf);
            }
        }
    }
}
