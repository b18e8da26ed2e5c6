/*
 * Checks client settings and launch options against booted GameHosts and directly built
 * LaunchSettings objects. The first test writes settings through one host, resets FrameDriver, and
 * reads them back through a second host, so the values must persist across a restart. The launch
 * tests feed argument arrays through a small ICommandLineArgumentsProvider and compare the parsed
 * options, malformed ones included. The last test builds field lists for a private Army class
 * whose fields mix the level editor attributes in different ways.
 */
using System.Linq;
using Fennelia.Utilities;
using Host;
using SongsOfConquest;
using SongsOfConquest.Client;
using SongsOfConquest.Client.Autoplay;
using SongsOfConquest.Client.Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests : BootTest
    {
        [Fact]
        public void Settings_ReadWriteNotifyAndSurviveARestart()
        {
            using (var host = new GameHost())
            {
                // The defaults are fullscreen on and energy saving during battles.
                var settings = host.Resolve<IClientSettings>();
                var changes = 0;
                settings.OnSettingsChanged += () => changes++;
                Assert.True(settings.Fullscreen);
                Assert.Equal(EnergySaveType.SaveOnBattle, settings.EnergySave);
                // Six assignments, spread over the top level and the Cheats, Debug, Gamepad and
                // zoom groups, each raise OnSettingsChanged once, which gives the count of 6.
                settings.Fullscreen = false;
                settings.UISize = UISize.LargeHUD;
                settings.Cheats.MaxedOutResources = true;
                settings.Debug.CriticalHits = false;
                settings.Gamepad.CameraSensitivity = 0.5f;
                settings.ZoomSettings.Invert = true;
                Assert.Equal(6, changes);
                // Turning on MaxedOutResources alone makes the cheats service report that a cheat
                // is enabled.
                Assert.True(host.Resolve<IClientCheats>().HasAnyCheatEnabled);
            }

            // FrameDriver is reset before the second host boots. Every value checked below is one
            // written by the first host, not a default.
            FrameDriver.Reset();
            using (var host = new GameHost())
            {
                var settings = host.Resolve<IClientSettings>();
                Assert.False(settings.Fullscreen);
                Assert.Equal(UISize.LargeHUD, settings.UISize);
                Assert.True(settings.Cheats.MaxedOutResources);
                Assert.False(settings.Debug.CriticalHits);
                Assert.Equal(0.5f, settings.Gamepad.CameraSensitivity);
                Assert.True(settings.ZoomSettings.Invert);
            }
        }

        private class Arguments : ICommandLineArgumentsProvider
        {
            /// <summary>
            /// Gives LaunchSettings a fixed argument array in place of the process command line.
            /// </summary>
            public Arguments(params string[] arguments) => CommandLineArguments = arguments;

            public string[] CommandLineArguments { get; }
        }

        [Fact]
        public void LaunchOptions_AreReadFromTheCommandLine()
        {
            // Both --autoHotseatBattle and --autoHotseatAdventure are given, and the adventure
            // type is the one that results. The maps value "Map A, MapB" comes back as MapA and
            // MapB, with the spaces removed. The https host turns on the AI data dump.
            var launch = new LaunchSettings(new Arguments("Game", "--autoHotseatBattle", "--autoHotseatAdventure",
                "--autoHotseatRandomMaps", "--autoHotseatAdventureMaps=Map A, MapB", "--elastisearchHost=https://127.0.0.1:9200",
                "--disableExceptionDetector"));
            Assert.Equal(AutoplayerType.HotseatAdventure, launch.AutoplayerType);
            Assert.True(launch.AutoHotseatUseRandomMaps);
            Assert.Equal(new[] { "MapA", "MapB" }, launch.AutoHotseatAdventureMaps);
            Assert.True(launch.EnableAiDataDump);
            Assert.False(launch.EnableExceptionDetector);

            // The program reads its own command line: the test runner's has none of these options.
            using (var host = new GameHost())
            {
                var own = host.Resolve<ILaunchSettings>();
                Assert.Equal(AutoplayerType.None, own.AutoplayerType);
                Assert.Empty(own.AutoHotseatAdventureMaps);
            }
        }

        [Fact]
        public void LaunchOptions_MalformedValuesLeaveTheDefaults()
        {
            // The maps flag without a value leaves the list empty, and a host value containing a
            // second = leaves the host null. The null entry and the unknown flag are passed over
            // without an exception.
            var launch = new LaunchSettings(new Arguments("--autoHotseatAdventureMaps", "--elastisearchHost=a=b", null, "--unknown"));
            Assert.Empty(launch.AutoHotseatAdventureMaps);
            Assert.Null(launch.ElastisearchHost);
            Assert.False(launch.EnableAiDataDump);
            // An ftp address does not turn on the data dump, unlike the https one in the previous
            // test. With no arguments at all, the exception detector stays on.
            Assert.False(new LaunchSettings(new Arguments("--elastisearchHost=ftp://host")).EnableAiDataDump);
            Assert.True(new LaunchSettings(new Arguments()).EnableExceptionDetector);
        }

        /// <summary>
        /// Each field below carries a different mix of level editor attributes for the field-list
        /// test.
        /// </summary>
        private class Army
        {
            [LevelEditor("Army/Size", validContentProfile: ContentProfileType.FullStrength0_3)]
            public int Size = 4;

            [LevelEditor("Army/Name", validContentProfile: ContentProfileType.All)]
            private string _name;

            [LevelEditor("Army/Secret")]
            public int DebugOnly;

            [LevelEditor("Army/Hidden", validContentProfile: ContentProfileType.All), LevelEditorHide]
            public int Hidden;

            [LevelEditor("Army/Inspector", validContentProfile: ContentProfileType.All), HideInInspector]
            public int NotShown;

            /// <summary>
            /// The positional true is the only difference between EditorOnly and the listed fields,
            /// and EditorOnly stays out of the default list.
            /// </summary>
            [LevelEditor("Army/EditorOnly", true, ContentProfileType.All)]
            public int EditorOnly;

            /// <summary>
            /// Veteran has only a show-if attribute, which depends on Size equalling 4.
            /// </summary>
            [LevelEditorShowIf(nameof(Size), 4)]
            public bool Veteran;
        }

        [Fact]
        public void LevelEditorFields_FollowTheAttributesAndTheContentProfile()
        {
            using (var host = new GameHost())
            {
                var settings = host.Resolve<IClientSettings>();
                // Under the starting content profile the list is exactly Size and _name. The
                // private _name field is included, DebugOnly, declared without a profile, is left
                // out, and Hidden, NotShown and EditorOnly are dropped by their extra markers.
                var fields = LevelEditorFieldDrawer.GetFor(settings, new Army());
                Assert.Equal(new[] { "Size", "_name" }, fields.Select(f => f.Identifier));
                Assert.Equal("Army/Size", fields[0].LanguageKey);
                Assert.Equal(4, fields[0].DefaultValue);
                // _name is null on a new Army, yet its default is reported as an empty string.
                Assert.Equal("", fields[1].DefaultValue);

                // Switching the content profile to Debug brings DebugOnly into the list.
                settings.Debug.ContentProfile = ContentProfileType.Debug;
                Assert.Contains("DebugOnly", LevelEditorFieldDrawer.GetFor(settings, new Army()).Select(f => f.Identifier));

                // With the third argument false, Veteran is listed too. Its language key is built
                // from DataTypes/, the class name and the field name, since it has no LevelEditor
                // key of its own.
                var all = LevelEditorFieldDrawer.GetFor(settings, new Army(), false);
                var veteran = all.Single(f => f.Identifier == "Veteran");
                Assert.Equal("DataTypes/Army/Veteran", veteran.LanguageKey);
                var showIf = veteran.GetAttribute<LevelEditorShowIfAttribute>();
                // The show-if check is given the public instance fields and no methods. A new Army
                // with Size 4 satisfies it and one with Size 5 does not.
                var members = typeof(Army).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                Assert.True(LevelEditorAttributeUtility.CheckShowIfAttribute(showIf, new Army(), members, new System.Reflection.MethodInfo[0]));
                Assert.False(LevelEditorAttributeUtility.CheckShowIfAttribute(showIf, new Army { Size = 5 }, members, new System.Reflection.MethodInfo[0]));
            }
        }
    }
}
