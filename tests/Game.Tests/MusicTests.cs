/*
 * Tests sound and music services inside a GameHost: mod audio that arrives asynchronously and
 * plays through Unity AudioSources, the music manager's Wwise state changes with their holds and
 * importance levels, the choice between a Unity clip and a Wwise event, and Wwise-safe names for
 * sound objects. Frame counts assume 60 frames a second, so 60 * 29 frames is 29 s. Wwise states
 * are read back with AkSoundEngine.GetState and compared with the ID of the expected name.
 */
using System;
using Fennelia.Sound;
using Fennelia.Utilities;
using Host;
using SongsOfConquest;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MusicTests : BootTest
    {
        /// <summary>
        /// Mod audio as the mod loader hands it in: the clip arrives through an Async.
        /// </summary>
        private class CustomSoundLoader : ICustomSoundLoader
        {
            /// <summary>
            /// Holds the clip's Async; Load waits on it, so a clip completed after the sound was
            /// posted still reaches onComplete.
            /// </summary>
            private readonly Async<AudioClip> _clip;

            public CustomSoundLoader(string key, Async<AudioClip> clip)
            {
                this.key = key;
                _clip = clip;
            }

            public string key { get; }

            /// <summary>
            /// Passes onComplete to the Async, which calls it once the clip is available.
            /// </summary>
            public void Load(Action<AudioClip> onComplete) => _clip.Wait(onComplete);
        }

        /// <summary>
        /// Reads the ID of the current state in the given Wwise state group.
        /// </summary>
        private static uint State(string group)
        {
            AkSoundEngine.GetState(group, out uint state);
            return state;
        }

        /// <summary>
        /// Makes a mono clip at 1000 samples a second, so seconds * 1000 samples lasts exactly that
        /// long: 0.5 s gives 500 samples.
        /// </summary>
        private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

        [Fact]
        public void ModSound_PlaysTheLoadedClipOnAnAudioSource()
        {
            using (var host = new GameHost())
            {
                var sounds = host.Resolve<ISoundManager>();
                var provider = host.Resolve<ICustomSoundProvider>();
                var roar = new Async<AudioClip>();
                // Two loaders are added under the same key; the played clip is expected to be
                // "roar", so the first, still-pending loader is the one used.
                provider.AddModAudio("Mod:Roar", new CustomSoundLoader("Mod:Roar", roar));
                provider.AddModAudio("Mod:Roar", new CustomSoundLoader("Mod:Roar", Async.MakePrecompleted(Clip("other", 5f))));
                // The tests expect event "Mod/Roar" to find key "Mod:Roar" and event "Mod/Step" to
                // find key "ModStep".
                provider.AddModAudio("ModStep", new CustomSoundLoader("ModStep", Async.MakePrecompleted(Clip("step", 0.5f))));

                var emitter = new GameObject("Hero");
                IEventController roaring = sounds.PostEvent("Mod/Roar", emitter);
                IEventController step = sounds.PostEvent("Mod/Step", new Vector3(3, 4, 0));
                // The roar clip is still loading, so its controller is not active yet; the step
                // clip was complete when added and plays at once.
                Assert.False(roaring.IsActive);
                Assert.True(step.IsActive);
                roar.Complete(Clip("roar", 1f));
                Assert.True(roaring.IsActive);
                Assert.Equal("roar", roaring.GameObject.GetComponent<AudioSource>().clip.name);
                // A sound posted on an object is parented under it; one posted at a position is
                // placed there.
                Assert.Same(emitter.transform, roaring.GameObject.transform.parent);
                Assert.Equal(new Vector3(3, 4, 0), step.GameObject.transform.position);
                // After 40 frames (about 0.67 s) the 0.5 s step has ended and been disposed, while
                // the 1 s roar is still playing; 30 more frames (about 1.17 s in total) end it.
                host.RunFrames(40);
                Assert.True(roaring.IsActive);
                Assert.True(step.IsDisposed);
                host.RunFrames(30);
                Assert.True(roaring.IsDisposed);
            }
        }

        [Fact]
        public void Music_SetsStatesAfterTheHold()
        {
            using (var host = new GameHost())
            {
                var music = host.Resolve<IMusicManager>();
                music.SetFaction(FactionTypes.Berseria);
                // The Forced request with type Unchanged does not replace Sad: after one frame the
                // faction and Sad are both applied.
                music.SetType(MusicType.Sad, MusicImportance.NotImportant, false);
                music.SetType(MusicType.Unchanged, MusicImportance.Forced, false);
                host.RunFrames(1);
                Assert.Equal(AkSoundEngine.GetIDFromString("Berseria"), State("Music_Faction"));
                Assert.Equal(AkSoundEngine.GetIDFromString("Sad"), State("Music_Type"));

                // Battle music asked for during the hold is not applied: 29 s later the log still
                // shows Sad and no battle music, and 2 s after that it is.
                music.SetType(MusicType.Battle_Epic_Rana, MusicImportance.NotImportant, true);
                host.RunFrames(60 * 29);
                Assert.Equal("MusicManager: Current Faction: Berseria, Current Type: Sad, IsBattleMusic: False", music.Log());
                host.RunFrames(60 * 2);
                // Battle music sets its own state group and leaves Music_Type at Sad.
                Assert.Equal(AkSoundEngine.GetIDFromString("Epic_Rana"), State("BattleMusic_Type"));
                Assert.Equal(AkSoundEngine.GetIDFromString("Sad"), State("Music_Type"));
                Assert.Equal("MusicManager: Current Faction: Berseria, Current Type: Epic_Rana, IsBattleMusic: True", music.Log());

                // The battle music holds for 30 s from when it was applied, not from when it was asked for.
                music.SetType(MusicType.Happy, MusicImportance.NotImportant, false);
                // The battle music was applied about 31 s in, so 28 s after the Happy request it
                // still holds, and 3 s later Happy is applied.
                host.RunFrames(60 * 28);
                Assert.Equal(AkSoundEngine.GetIDFromString("Sad"), State("Music_Type"));
                host.RunFrames(60 * 3);
                Assert.Equal(AkSoundEngine.GetIDFromString("Happy"), State("Music_Type"));
            }
        }

        [Fact]
        public void Music_ImportantPlaysAtOnceAndOutranksQueuedMusic()
        {
            using (var host = new GameHost())
            {
                var music = host.Resolve<IMusicManager>();
                music.SetType(MusicType.Calm_Undead, MusicImportance.NotImportant, false);
                host.RunFrames(1);
                // Important music is applied at once, without waiting for the hold started by
                // Calm_Undead.
                music.SetType(MusicType.Happy, MusicImportance.Important, false);
                Assert.Equal(AkSoundEngine.GetIDFromString("Happy"), State("Music_Type"));
                // The same type stays queued, and outranks music that is not important.
                music.SetType(MusicType.Happy, MusicImportance.Forced, false);
                music.SetType(MusicType.Sad, MusicImportance.NotImportant, false);
                // 31 s later, past the hold, Happy is still the state: the queued Forced Happy won
                // over the NotImportant Sad.
                host.RunFrames(60 * 31);
                Assert.Equal(AkSoundEngine.GetIDFromString("Happy"), State("Music_Type"));
                // Forced battle music is applied at once.
                music.SetType(MusicType.Battle_Victorious, MusicImportance.Forced, true);
                Assert.Equal(AkSoundEngine.GetIDFromString("Victorious"), State("BattleMusic_Type"));
            }
        }

        [Fact]
        public void UnityClipOrEvent_PlaysClipElseEvent_AndModSoundsPauseAndClear()
        {
            using (var host = new GameHost())
            {
                var sounds = host.Resolve<ISoundManager>();
                var provider = host.Resolve<ICustomSoundProvider>();
                var loading = new Async<AudioClip>();
                // While the clip is still loading, no one-shot object exists.
                sounds.TryPlayUnityClipOrPostEvent(loading, "Play_Horn");
                Assert.Null(GameObject.Find("One shot audio: Play_Horn"));
                loading.Complete(Clip("horn", 0.5f));
                var horn = GameObject.Find("One shot audio: Play_Horn").GetComponent<AudioSource>();
                Assert.True(horn.isPlaying);
                // A null clip falls back to posting the event at the given position; its
                // controller is the first child of the controllers' container object.
                sounds.TryPlayUnityClipOrPostEvent((AudioClip)null, "Play_Fallback", new Vector3(1, 2, 0));
                Transform emitter = GameObject.Find("WWise Event Controllers").transform.GetChild(0);
                Assert.StartsWith("Event Controller_Play_Fallback_[", emitter.name);
                Assert.Equal(new Vector3(1, 2, 0), emitter.position);
                // After 40 frames the 0.5 s one-shot has been destroyed, and Unity's overloaded ==
                // reports a destroyed component as null.
                host.RunFrames(40);
                Assert.True(horn == null);

                // A mod sound can be paused across 30 frames, resumed and stopped through its
                // controller.
                provider.AddModAudio("Mod:Horn", new CustomSoundLoader("Mod:Horn", Async.MakePrecompleted(Clip("mod", 1f))));
                IEventController modHorn = sounds.PostEvent("Mod/Horn");
                modHorn.Pause();
                host.RunFrames(30);
                Assert.True(modHorn.IsPaused);
                modHorn.Resume();
                Assert.True(modHorn.IsActive);
                modHorn.Stop();
                Assert.False(modHorn.IsActive);
                // After ClearModAudio the same event name no longer finds a mod clip, and this
                // controller's EndOfEvent completes within two frames.
                provider.ClearModAudio();
                IEventController wwiseHorn = sounds.PostEvent("Mod/Horn");
                var ended = false;
                wwiseHorn.EndOfEvent.Wait(() => ended = true);
                host.RunFrames(2);
                Assert.True(ended);
            }
        }

        [Fact]
        public void SoundNames_AreWwiseSafeAndUnique()
        {
            using (var host = new GameHost())
            {
                var sounds = host.Resolve<ISoundManager>();
                var knight = new GameObject("Knight (Elite) #2 of the Northern Army");
                sounds.PostEvent("Play_Click", knight);
                IEventController first = sounds.PostEvent("Play_Click");
                IEventController second = sounds.PostEvent("Play_Click");
                // The emitter's name is made Wwise-safe: spaces become underscores, "#" becomes
                // "x", and it is cut to 26 characters.
                Assert.Equal("Knight_(Elite)_x2_of_the_N", knight.name);
                // Controller names end in a bracket and five digits or capitals, and two posts of
                // the same event get different names.
                Assert.Matches(@"^Event Controller_Play_Click_\[[0-9A-Z]{5}$", first.GameObject.name);
                Assert.NotEqual(first.GameObject.name, second.GameObject.name);
                // A null main key gives the backup; a non-null main key is returned as it is.
                Assert.Equal("Play_Backup", SoundUtilities.GetBestSoundKey(null, "Play_Backup"));
                Assert.Equal("Play_Main", SoundUtilities.GetBestSoundKey("Play_Main", "Play_Backup"));
                Assert.Equal("", SoundUtilities.GetBestSoundKey("", "Play Backup"));
            }
        }
    }
}
