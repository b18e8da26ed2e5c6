using System.Collections.Generic;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using Host;
using SongsOfConquest.Addons;
using SongsOfConquest.SocialPlatforms;
using Xunit;

namespace Game.Tests
{
    public class PlatformTests : BootTest
    {
        [Fact]
        public void Start_FallsBackToTheLocalPlatformWhichOwnsNoAddon()
        {
            using (var host = new GameHost())
            {
                host.RunFrames(2);
                Assert.Equal("Fallback", host.Resolve<IPlatformManager>().PlatformName);
                Assert.Equal(StandaloneVendor.None, host.Resolve<PlatformInformation>().StandaloneVendor);
                var addons = host.Resolve<IAddonManager>();
                Assert.False(addons.OwnsAddons(Addon.EarlyBackerPack));
                Assert.Equal(0, addons.AllAsInt);
            }
        }

        [Fact]
        public void Addons_FollowTheDlcThePlatformReportsOwned()
        {
            var earlyBacker = new DLCDefinition("EarlyBackerPack");
            var settings = new PlatformManifest.PlatformSettingsWrapper(false, null, null, null, UnityEngine.ScriptableObject.CreateInstance<PlatformSettings>());
            // Only this test's own call grants the DLC.
            var platform = new FallbackPlatformManager(settings, new[] { earlyBacker }, new[] { earlyBacker });
            platform.Initialize().GetAwaiter().GetResult();
            platform.RequestPrimaryUser().GetAwaiter().GetResult();
            var addons = new AddonManager(platform);
            var changed = 0;
            addons.OnAddonChanged += () => changed++;
            addons.Initialize();
            UnityEngine.FrameDriver.RunFrame();

            Assert.Equal(1, changed);
            Assert.True(addons.OwnsAddons(Addon.EarlyBackerPack));
            Assert.False(addons.OwnsAddons(Addon.FollowsGameOnStore));
            Assert.Equal((int)Addon.EarlyBackerPack, addons.AllAsInt);
        }
    }
}
