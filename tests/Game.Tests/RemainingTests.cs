/*
 * Checks several small game services and helpers: a sound bank manifest, faction enum extensions,
 * a sprite tinting component, gamepad repeat timings, build info, JSON logging and console client
 * settings. Logs captures each Unity log raised while an action runs as a "type: message" string.
 * Definition creates a WwiseSoundBankDefinition and sets its id and bank name through Unity JSON
 * serialization. Tests that need the container or the frame loop boot a GameHost, and the others
 * call static code directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennelia.Sound;
using Host;
using SongsOfConquest;
using SongsOfConquest.Client;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RemainingTests : BootTest
    {
        private static List<string> Logs(Action run)
        {
            // The handler is removed in finally, so a run that throws does not leave it attached
            // for later tests.
            var logs = new List<string>();
            LogCallback collect = (message, stack, type) => logs.Add($"{type}: {message}");
            Application.logMessageReceived += collect;
            try { run(); }
            finally { Application.logMessageReceived -= collect; }
            return logs;
        }

        private static WwiseSoundBankDefinition Definition(ushort id, string bank)
        {
            var definition = ScriptableObject.CreateInstance<WwiseSoundBankDefinition>();
            // For id 2 and bank "Music" the JSON is {"_id":2,"_bank":{"Name":"Music"}}, written
            // over the fields of the new instance.
            JsonUtility.FromJsonOverwrite($"{{\"_id\":{id},\"_bank\":{{\"Name\":\"{bank}\"}}}}", definition);
            return definition;
        }

        [Fact]
        public void SoundBankManifest_FindsBanksByIdAndThrowsForMissingOrDuplicateIds()
        {
            using (var host = new GameHost())
            {
                // The manifest bound at boot finds the Init bank by its SoundBankType id.
                Assert.Equal("Init", host.Resolve<IWwiseSoundBankManifest>().GetBank((ushort)SoundBankType.Init).Name);

                var manifest = ScriptableObject.CreateInstance<WwiseSoundBankManifest>();
                manifest.AddRange(new List<WwiseSoundBankDefinition> { Definition(1, "Init"), Definition(2, "Music") });
                // A null list is accepted and adds nothing, as the lookups after it show.
                manifest.AddRange(null);
                Assert.Equal("Music", manifest.GetBank(2).Name);
                // An id with no definition makes GetBank throw InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => manifest.GetBank(3));
                manifest.AddRange(new List<WwiseSoundBankDefinition> { Definition(2, "Other") });
                // A second definition with id 2 is accepted by AddRange, and the duplicate is only
                // reported when id 2 is looked up.
                Assert.Throws<InvalidOperationException>(() => manifest.GetBank(2));
            }
        }

        [Fact]
        public void FactionTypes_SpecificIndexRoundTripAndRandomPick()
        {
            // Any counts as a specific faction here, while Neutral and None do not.
            Assert.True(FactionTypes.BanditClan.IsSpecificFaction() && FactionTypes.Any.IsSpecificFaction());
            Assert.False(FactionTypes.Neutral.IsSpecificFaction() || FactionTypes.None.IsSpecificFaction());
            // Concordium has index 2 and Neutral index 4, while Any and None both give -1, which
            // maps back to Any.
            Assert.Equal(new[] { 2, 4, -1, -1 }, new[] { FactionTypes.Concordium, FactionTypes.Neutral, FactionTypes.Any, FactionTypes.None }
                .Select(f => f.GetFactionIndex()));
            Assert.Equal(FactionTypes.Berseria, FactionTypesExtensions.GetFactionTypeFromIndex(FactionTypes.Berseria.GetFactionIndex()));
            Assert.Equal(FactionTypes.Any, FactionTypesExtensions.GetFactionTypeFromIndex(-1));

            // Seeding Unity's random generator fixes the 200 draws, and together they yield
            // exactly these four factions and never Any.
            UnityEngine.Random.InitState(7);
            var picked = new HashSet<FactionTypes>();
            for (var i = 0; i < 200; i++)
            {
                picked.Add(FactionTypesExtensions.GetRandomSpecificFaction());
            }
            Assert.Equal(new HashSet<FactionTypes> { FactionTypes.Republic, FactionTypes.Berseria, FactionTypes.Concordium, FactionTypes.BanditClan }, picked);
        }

        [Fact]
        public void SpriteColorChanger_TintsChildSpritesAtStartAndWarnsOnlyWhenItTinted()
        {
            using (var host = new GameHost())
            {
                var root = new GameObject("Root");
                var prefab = new GameObject("Prefab");
                prefab.transform.SetParent(root.transform);
                // One renderer sits on the prefab object and one on a child of it, so both the
                // object itself and its children get tinted.
                var sprites = new[] { prefab.AddComponent<SpriteRenderer>(), new GameObject("Child").AddComponent<SpriteRenderer>() };
                sprites[1].transform.SetParent(prefab.transform);
                var changer = prefab.AddComponent<SpriteColorChanger>();
                changer.ChangedColor = Color.blue;
                // A changer with no sprites below it is created to show that it logs nothing.
                new GameObject("Empty").AddComponent<SpriteColorChanger>();

                // The tint is applied during the first frame, and the logs from that frame are
                // collected.
                var logs = Logs(() => host.RunFrames(1));

                Assert.All(sprites, s => Assert.Equal(Color.blue, s.color));
                // Exactly one warning is logged, by the changer that tinted sprites, and it
                // includes the object's Root/Prefab path.
                Assert.Equal(new[] { "Warning: [SpriteColorChanger.cs] Change all the colors on prefab to temporary differentiate graphics. Path:Root/Prefab" }, logs);
                var late = new GameObject("Late").AddComponent<SpriteRenderer>();
                late.transform.SetParent(prefab.transform);
                host.RunFrames(1);
                // A sprite added after that first frame keeps the default white, so the tint is
                // applied only once.
                Assert.Equal(Color.white, late.color);
            }
        }

        [Fact]
        public void SmallHelpers_RepeatSettingsBuildInfoAndJsonLog()
        {
            // Slow maps to (0.4, 0.18) and Fast to (0.2, 0.10), and a value outside the enum
            // throws ArgumentOutOfRangeException.
            Assert.Equal((0.4f, 0.18f), BattleGamepadTileSpeed.Slow.AsRepeatSettings());
            Assert.Equal((0.2f, 0.10f), BattleGamepadTileSpeed.Fast.AsRepeatSettings());
            Assert.Throws<ArgumentOutOfRangeException>(() => ((BattleGamepadTileSpeed)9).AsRepeatSettings());

            var info = SystemInfo.CloudBuildInfo;
            Assert.Equal(("main", "Local Build", "2021.3"), (info.gitBranch, info.buildConfig, info.unityVersion));
            // A second read returns the same instance, so the build info is created once and
            // reused.
            Assert.Same(info, SystemInfo.CloudBuildInfo);

            var logs = Logs(() => JsonDebugger.LogObject(info));
            // Carriage returns are removed before the check, and the output starts with "{" and a
            // newline, so the JSON is indented.
            Assert.StartsWith("Log: {\n", logs[0].Replace("\r", ""));
            Assert.Contains("\"gitBranch\": \"main\"", logs[0]);
        }

        [Fact]
        public void ConsoleSettings_UnlockTheGamepadAndDefaultTheirUISizeUntilOneIsStored()
        {
            using (var host = new GameHost())
            {
                var gameCore = host.Container.Instantiate<GameCoreClientSettings>();
                var playstation = host.Container.Instantiate<PlaystationClientSettings>();

                Assert.True(gameCore.Gamepad.Unlocked && playstation.Gamepad.Unlocked);
                // The defaults differ: GameCoreClientSettings starts at LargeHUDAndFont and
                // PlaystationClientSettings at Normal.
                Assert.Equal((UISize.LargeHUDAndFont, UISize.Normal), (gameCore.UISize, playstation.UISize));
                gameCore.UISize = UISize.LargeHUD;
                // After one value is stored through GameCoreClientSettings, both settings objects
                // return it, so they share the stored UI size.
                Assert.Equal((UISize.LargeHUD, UISize.LargeHUD), (gameCore.UISize, playstation.UISize));
            }
        }
    }
}
