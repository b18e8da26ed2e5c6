/*
 * Tests platform-facing helpers in a GameHost: the virtual keyboard, which opens one platform
 * keyboard at a time and blocks game input while one is open; the file and directory utilities,
 * which resolve relative paths under the persistent data path and refuse paths outside it; and the
 * multiplayer invite payload's parsing of launch arguments and connect strings. A DispatchProxy
 * stands in for IPlatformManager, so the test decides when typing finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using Fennelia.Utilities;
using Host;
using SongsOfConquest;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.SocialPlatforms;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests
{
    public class PlatformFileTests : BootTest
    {
        /// <summary>A platform with an on-screen keyboard: each keyboard shown waits for the test to type.</summary>
        public class OnScreenKeyboard : DispatchProxy
        {
            /// <summary>
            /// Titles of the keyboards shown, in the order they were opened.
            /// </summary>
            public readonly List<string> Shown = new List<string>();
            /// <summary>
            /// Completion source of the latest keyboard; the test completes it to finish typing.
            /// </summary>
            public UniTaskCompletionSource<string> Typing;

            /// <summary>
            /// Every call on the proxied IPlatformManager lands here: SupportsFeature answers true
            /// for any feature, and every other call is taken as a keyboard request whose first
            /// argument is VirtualKeyboardArgs.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name == nameof(IPlatformManager.SupportsFeature))
                {
                    return true;
                }
                Shown.Add(((VirtualKeyboardArgs)args[0]).Title);
                return (Typing = new UniTaskCompletionSource<string>()).Task;
            }
        }

        [Fact]
        public void VirtualKeyboard_ReturnsTheTypedTextOneAtATimeWhileGameInputIsBlocked()
        {
            using (var host = new GameHost())
            {
                var input = host.Resolve<IInputManager>();
                // DispatchProxy.Create returns an object that is both the interface and the proxy
                // class, hence the cast through object.
                var platform = DispatchProxy.Create<IPlatformManager, OnScreenKeyboard>();
                var screen = (OnScreenKeyboard)(object)platform;
                // The container builds the keyboard with this proxy passed in as its platform.
                var keyboard = host.Container.Instantiate<VirtualKeyboard>(new object[] { platform });
                var game = new object();
                input.RegisterAsButtonPoller(game, InputLevel.Default);
                // Space is held before any keyboard opens, so the checks below can see game input
                // being blocked and then freed.
                InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.Space], 1f);
                host.RunFrames(1);
                Assert.True(keyboard.Supported);
                Assert.True(input.IsKeyHeld(game, Key.Space));

                // Both keyboards are requested before any frame runs.
                var name = keyboard.ShowVirtualKeyboard(new VirtualKeyboardArgs { Title = "Name" });
                var town = keyboard.ShowVirtualKeyboard(new VirtualKeyboardArgs { Title = "Town" });
                host.RunFrames(1);
                // One keyboard at a time: the other waits for it to close (which one goes first is not promised).
                var first = Assert.Single(screen.Shown);
                // While a keyboard is open the input level is OperatingSystem, and the game's
                // poller no longer sees the held key.
                Assert.Equal(InputLevel.OperatingSystem, input.CurrentInputLevel);
                Assert.False(input.IsKeyHeld(game, Key.Space));

                // Finishing the first keyboard resolves its caller's task and opens the second,
                // while input stays blocked.
                screen.Typing.TrySetResult("Aldric");
                host.RunFrames(1);
                Assert.Equal("Aldric", (first == "Name" ? name : town).GetAwaiter().GetResult());
                Assert.Equal(2, screen.Shown.Count);
                Assert.False(input.IsKeyHeld(game, Key.Space));

                screen.Typing.TrySetResult("Vale");
                host.RunFrames(1);
                Assert.Equal("Vale", (first == "Name" ? town : name).GetAwaiter().GetResult());
                // Once the last keyboard closes, the still-held Space is visible to the game
                // again.
                Assert.True(input.IsKeyHeld(game, Key.Space));
                // Space is released before the host is disposed.
                InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.Space], 0f);
                host.RunFrames(1);
            }
        }

        [Fact]
        public void VirtualKeyboard_TheFallbackHasNoneAndAFailedKeyboardFreesTheInput()
        {
            using (var host = new GameHost())
            {
                var input = host.Resolve<IInputManager>();
                var keyboard = host.Resolve<IVirtualKeyboard>();
                // The host's default keyboard reports no support.
                Assert.False(keyboard.Supported);

                // A caller that skips the Supported check gets the platform's error.
                var shown = keyboard.ShowVirtualKeyboard(new VirtualKeyboardArgs { Text = "Aldric" });
                host.RunFrames(1);
                // The error reaches the caller through the task, after a frame, as NotSupported,
                // and the input level is back at Default.
                var error = Assert.Throws<PlatformErrorException>(() => shown.GetAwaiter().GetResult());
                Assert.True(error.Error.Is(PlatformErrorCode.NotSupported));
                Assert.Equal(InputLevel.Default, input.CurrentInputLevel);
            }
        }

        [Fact]
        public void FileUtility_WritesReadsListsAndDeletesRealFilesUnderPersistentDataPath()
        {
            using (var host = new GameHost())
            {
                var files = host.Resolve<IFileUtility>();
                var folders = host.Resolve<IDirectoryUtility>();
                // Absolute path of the folder that the relative "Saves" paths are expected to
                // resolve to.
                var saves = Path.Combine(DataPath, "Saves");

                // Relative paths resolve under DataPath, and absolute paths inside it are accepted
                // as well.
                Assert.True(folders.Create("Saves/Old").Result);
                Assert.True(folders.Exists(saves).Result);
                Assert.True(files.Write("Saves/a.json", "Grüße").Result);
                Assert.True(files.WriteBytes(Path.Combine(saves, "b.bin"), new byte[] { 1, 2, 3 }).Result);
                Assert.True(files.WriteBytes("Saves/Old/c.bin", new byte[] { 4 }).Result);

                Assert.Equal("Grüße", File.ReadAllText(Path.Combine(saves, "a.json")));
                Assert.Equal("Grüße", files.LoadContents(Path.Combine(saves, "a.json")).Result);
                Assert.Equal(new byte[] { 1, 2, 3 }, files.LoadBytes("Saves/b.bin").Result);
                // UTF-8 without a byte order mark.
                var info = files.GetFileInfo("Saves/a.json").Result;
                // "Grüße" has five characters, and ü and ß take two bytes each in UTF-8, so the
                // file is 3 + 4 = 7 bytes.
                Assert.Equal(7, info.Length);
                Assert.Equal(File.GetLastWriteTime(Path.Combine(saves, "a.json")), info.LastWriteTime);
                // GetFiles returns absolute paths and, with AllDirectories, includes the nested
                // folder; ordering by length descending makes the expected order fixed.
                Assert.Equal(new[] { Path.Combine(saves, "Old", "c.bin"), Path.Combine(saves, "b.bin") },
                    folders.GetFiles("Saves", "*.bin", SearchOption.AllDirectories).Result.OrderByDescending(f => f.Length));

                // Deleting through the utility removes the real file, and the other file is left
                // in place.
                Assert.True(files.Delete("Saves/a.json").Result);
                Assert.False(files.Exists("Saves/a.json").Result);
                Assert.False(File.Exists(Path.Combine(saves, "a.json")));
                Assert.True(files.Exists("Saves/b.bin").Result);
            }
        }

        [Fact]
        public void FileUtility_RefusesPathsOutsideTheSaveArea()
        {
            using (var host = new GameHost())
            {
                var files = host.Resolve<IFileUtility>();
                var folders = host.Resolve<IDirectoryUtility>();
                // A path unique to this run under the temp folder, outside the data path.
                var outside = Path.Combine(Path.GetTempPath(), "game-tests", "outside-" + Guid.NewGuid().ToString("N"));

                // Writes and folder creation outside the save area, including a relative path that
                // climbs out with "..", return false rather than throw, and nothing is created.
                Assert.False(files.Write(outside, "x").Result);
                Assert.False(files.Write("../escape.txt", "x").Result);
                Assert.False(folders.Create(outside).Result);
                Assert.False(File.Exists(outside) || Directory.Exists(outside));
                // Reading outside throws ArgumentException, and a null path throws
                // ArgumentNullException.
                Assert.Throws<ArgumentException>(() => files.LoadBytes(outside));
                Assert.Throws<ArgumentNullException>(() => files.Exists(null));
            }
        }

        [Fact]
        public void InvitePayload_ParsesLaunchArgumentsAndConnectStringsAndBack()
        {
            using (var host = new GameHost())
            {
                var log = host.Resolve<ILog>();
                var invite = new MultiplayerInvitePayload { LobbyId = "109775241" };

                // The payload is written as a single "--lbId=" argument.
                Assert.Equal("--lbId=109775241", invite.ConvertToString());
                Assert.Equal("109775241",
                    MultiplayerInvitePayload.ParseFromArgs(new[] { "Game.exe", "-windowed", invite.ConvertToString() }, log).LobbyId);
                // When the option appears twice, the last one wins.
                Assert.Equal("b", MultiplayerInvitePayload.ParseFromArgs(new[] { "--lbId=a", "--lbId=b" }, log).LobbyId);
                // An argument holding several options is split, and the value ends at the space.
                Assert.Equal("abc", MultiplayerInvitePayload.ParseFromArgs(new[] { "--lbId=abc --region=eu" }, log).LobbyId);
                // A prefix repeated inside one argument still yields "abc".
                Assert.Equal("abc", MultiplayerInvitePayload.ParseFromArgs(new[] { "--lbId=--lbId=abc --region=eu" }, log).LobbyId);
                // A connect string may hold the option anywhere and ends in a newline that is not
                // part of the value, or it may be the bare id.
                Assert.Equal("abc", MultiplayerInvitePayload.ParseFromConnectString("+connect --region=eu --lbId=abc\n", log).LobbyId);
                Assert.Equal("abc", MultiplayerInvitePayload.ParseFromConnectString("abc", log).LobbyId);

                // An empty value, a single-dash prefix or null arguments all give null.
                Assert.Null(MultiplayerInvitePayload.ParseFromArgs(new[] { "--lbId=" }, log));
                Assert.Null(MultiplayerInvitePayload.ParseFromArgs(new[] { "-lbId=abc" }, log));
                Assert.Null(MultiplayerInvitePayload.ParseFromArgs(null, log));
            }
        }
    }
}
