/*
 * Checks that the sound-bank scene loader holds back scene loading until its banks are in, and
 * that the bank loader warns on a second load and on unloading a bank that is already gone.
 */
using System.Collections.Generic;
using Fennelia.Sound;
using Host;
using SongsOfConquest;
using SongsOfConquest.Client;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SoundBankTests : BootTest
    {
        [Fact]
        public void SoundBanks_LoadBeforeTheSceneGoesOn()
        {
            using (var host = new GameHost())
            {
                var loader = host.Resolve<IWwiseSoundBankLoader>();
                var waiter = host.Resolve<ISceneLoadingWaiter>();
                var settings = new SoundBankSceneLoader.Settings { BanksToLoad = new List<SoundBankType> { SoundBankType.Init } };
                // Building the loader with the Init bank holds back the waiter's callback: it has
                // not run right after Wait, and it has run after three frames.
                var sceneLoader = new SoundBankSceneLoader(settings, loader, waiter);
                var goesOn = false;
                waiter.Wait(() => goesOn = true);
                Assert.False(goesOn);
                host.RunFrames(3);
                Assert.True(goesOn);

                var warnings = new List<string>();
                // Collects every log message, whatever its type.
                LogCallback collect = (message, _, type) => warnings.Add(message);
                Application.logMessageReceived += collect;
                loader.LoadBankSync(SoundBankType.Init);
                Assert.Contains("Wwise SoundBank of type Init is already loaded!", warnings);
                // Disposing the scene loader unloads Init, so the explicit unload that follows
                // logs that the bank is not loaded.
                sceneLoader.Dispose();
                loader.UnloadBank(SoundBankType.Init);
                Application.logMessageReceived -= collect;
                Assert.Contains("Wwise SoundBank of type Init is not loaded! Cannot unload", warnings);
            }
        }
    }
}
