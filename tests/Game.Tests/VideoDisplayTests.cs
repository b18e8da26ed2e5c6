/*
 * Writes a minimal MP4 and a subtitle file into a streaming-assets folder under DataPath. Both
 * video players the host provides are then taken through start, subtitles, end, stop and a missing
 * file, and every handler call is recorded as "player type error" text. The display test covers
 * the screen wrapper, both resolution lists, the best-window size and the static
 * DisplayInformation scales, and puts the shared height back at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using SongsOfConquest.Client;
using SongsOfConquest.Common.Utilities;
using SongsOfConquest.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class VideoDisplayTests : BootTest
    {
        // The smallest MP4 the player reads: moov holding mvhd (timescale 1000, 3000 = 3 s) and trak/tkhd (640x360).
        private static byte[] Mp4()
        {
            // A box is a 4-byte big-endian size that counts its 8 header bytes plus the body, then
            // the 4-character type, then the content joined together. For mvhd that is 8 + 20 = 28
            // bytes, and moov comes to 8 + 28 + 24 = 60.
            static byte[] Box(string type, params byte[][] content)
            {
                var body = content.SelectMany(c => c).ToArray();
                var size = BitConverter.GetBytes(body.Length + 8).Reverse();
                return size.Concat(type.Select(c => (byte)c)).Concat(body).ToArray();
            }
            static byte[] U32(uint v) => BitConverter.GetBytes(v).Reverse().ToArray();
            // The twelve zero bytes fill version/flags, creation time and modification time, so
            // the timescale and duration land where an mvhd reader expects them.
            var mvhd = Box("mvhd", new byte[12], U32(1000), U32(3000));
            // Track sizes are 16.16 fixed-point, so 640 << 16 stands for 640.0.
            var tkhd = Box("tkhd", U32(640 << 16), U32(360 << 16));
            return Box("moov", mvhd, Box("trak", tkhd));
        }

        [Fact]
        public void Video_BothPlayersPlayWithSubtitlesAndReportStopsAndLoadErrors()
        {
            var streaming = Path.Combine(DataPath, "Streaming");
            Directory.CreateDirectory(Path.Combine(streaming, "Cutscenes"));
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", streaming);
            File.WriteAllBytes(Path.Combine(streaming, "Cutscenes", "intro.mp4"), Mp4());
            // A plain .srt: the file ends with a single newline.
            File.WriteAllText(Path.Combine(streaming, "Cutscenes", "intro.srt"),
                "1\n00:00:00,000 --> 00:00:01,000\nCutscenes/Intro/1\n\n2\n00:00:01,500 --> 00:00:03,000\nCutscenes/Intro/2\n");
            var events = new List<string>();
            VideoEventHandler handler = (player, type, error) => events.Add($"{player.GetType().Name} {type} {error}");
            using (var host = new GameHost())
            {
                // The same steps run for each player. Clearing events at the end of a pass lets
                // Assert.Single see only that player's start.
                foreach (IVideoPlayer player in new IVideoPlayer[] { host.Resolve<IVideoPlayer>(), host.Resolve<AVProVideoPlayer>() })
                {
                    var name = player.GetType().Name;
                    // An empty path throws before any event is sent, which is why events is still
                    // empty for the Single check.
                    Assert.Throws<ArgumentNullException>(() => player.Play("", handler));
                    player.AudioVolume = 0.5f;
                    player.PlaybackRate = 2f;
                    // With the rate at 2, the first 10 frames stay inside cue 1 (0 to 1 s). The 70
                    // frames reached by the next check have passed the 1.5 s start of cue 2.
                    player.Play("Cutscenes/intro.mp4", handler);
                    host.RunFrames(10);
                    Assert.Equal((0.5f, 2f), (player.AudioVolume, player.PlaybackRate));
                    Assert.Equal($"{name} StartedPlaying None", Assert.Single(events));
                    Assert.Equal("Cutscenes/Intro/1", player.CurrentSubtitleTextKey);
                    host.RunFrames(60);
                    Assert.Equal("Cutscenes/Intro/2", player.CurrentSubtitleTextKey);
                    // Unity's video ends at 3 s, AVPro's stand-in plays 10 s; a Stop after the end sends no second stop.
                    host.RunFrames(240);
                    player.Stop();
                    Assert.Equal($"{name} StoppedPlaying None", events.Last());
                    Assert.Equal(2, events.Count);
                    events.Clear();
                }

                // A video that isn't there: the Unity player logs and stops, AVPro reports the load error.
                File.Copy(Path.Combine(streaming, "Cutscenes", "intro.srt"), Path.Combine(streaming, "Cutscenes", "gone.srt"));
                host.Resolve<IVideoPlayer>().Play("Cutscenes/gone.mp4", handler);
                host.Resolve<AVProVideoPlayer>().Play("Cutscenes/gone.mp4", handler);
                host.RunFrames(2);
                Assert.Equal(new[] { "UnityVideoPlayer StoppedPlaying None", "AVProVideoPlayer None LoadFailed" }, events);
            }
            // Clearing the variable sends later tests back to the default streaming path.
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null);
        }

        [Fact]
        public void Display_ScalesResolutionListsAndScreenWrapper()
        {
            using (var host = new GameHost())
            {
                var screen = host.Resolve<IScreen>();
                screen.SetResolution(1280, 720, FullScreenMode.Windowed, default);
                // 1080 is the monitor height the host reports, separate from the 1280x720 window
                // just set.
                Assert.Equal((1280, 720, false, 1080), (screen.Width, screen.Height, screen.IsFullscreen, screen.MonitorResolution.height));

                var retriever = host.Resolve<IResolutionRetriever>();
                string Sizes(Resolution[] list) => string.Join(" ", list.Select(r => $"{r.width}x{r.height}"));
                Assert.Equal("1920x1080 1600x900 1366x768 1280x720", Sizes(retriever.FullscreenResolutions()));
                Assert.Equal("1600x900 1280x720 3840x2160", Sizes(retriever.WindowedResolutions()));
                var best = ResolutionRetriever.CalculateBestWindowResolution(
                    new Resolution { width = 1920, height = 1080 }, new Resolution { width = 370, height = 208 });
                // 1480x832 is exactly four times the native 370x208.
                Assert.Equal((1480, 832), (best.width, best.height));
                // A native size larger than the screen still gives the native size, never zero.
                best = ResolutionRetriever.CalculateBestWindowResolution(
                    new Resolution { width = 300, height = 200 }, new Resolution { width = 370, height = 208 });
                Assert.Equal((370, 208), (best.width, best.height));
                screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow, default);

                try
                {
                    DisplayInformation.Height = 1080;
                    // RenderScale equals Height / 2160 at 1080 (0.5) and 4320 (2), but 2100 gives
                    // 1 rather than about 0.97.
                    Assert.Equal((0.5f, 0.5f, 10.8f), (DisplayInformation.RenderScale, DisplayInformation.MenuScale, DisplayInformation.OrthographicSize));
                    DisplayInformation.Height = 2100;
                    Assert.Equal(1f, DisplayInformation.RenderScale);
                    DisplayInformation.Height = 4320;
                    Assert.Equal(2f, DisplayInformation.RenderScale);
                    // A tiny screen still gets the least scale.
                    DisplayInformation.Height = 100;
                    Assert.Equal(0.5f, DisplayInformation.RenderScale);
                    // With Height at 100 the vector snaps to the nearest hundredth: 1.234 becomes
                    // 1.23 and -0.566 becomes -0.57.
                    Assert.Equal(new Vector2(1.23f, -0.57f), DisplayInformation.MakePixelPerfect(new Vector2(1.234f, -0.566f)));
                }
                finally
                {
                    // Height is static and shared. Restoring 2160, the height the other tests use,
                    // inside finally stops a failed assert from leaking another scale.
                    DisplayInformation.Height = 2160;
                }
            }
        }
    }
}
