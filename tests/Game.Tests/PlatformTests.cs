/*
 * Tests the game's platform layer: add-on ownership taken from the DLC the platform reports, and
 * the enabler component that shows objects for owned add-ons; achievements passed to a platform
 * store once it is initialized; rich presence sent to several social services, with sign-in
 * retried; privilege requests confirmed through the system popup; and platform localization
 * following the game's language. Some tests use the GameHost's fallback platform, and others build
 * managers directly over the small test doubles defined here. Time is driven through
 * host.RunFrames, or with FrameDriver where a test needs its own frame length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using Fennelia.Utilities;
using Host;
using SongsOfConquest.Addons;
using SongsOfConquest.Client;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Common.Localization;
using SongsOfConquest.SocialPlatforms;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using AchievementManager = SongsOfConquest.SocialPlatforms.IAchievementManager;

namespace Game.Tests
{
    public class PlatformTests : BootTest
    {
        /// <summary>
        /// An add-on enabler for the early backer pack over the given objects, injected as a scene would.
        /// </summary>
        private static GameObject Enable(Zenject.DiContainer container, IAddonManager addons, GameObject pack)
        {
            // The enabler's lists are filled before injection. It is injected from a child
            // container that binds the given add-on manager, so that manager is the one it uses.
            var enabler = new GameObject("Enabler").AddComponent<AddonEnablerBehaviour>();
            enabler._enableIfAnyIsOwned.Add(Addon.EarlyBackerPack);
            enabler._objectsToEnable.Add(pack);
            var scope = new Zenject.DiContainer(container);
            scope.Bind<IAddonManager>().FromInstance(addons);
            scope.Inject(enabler);
            return pack;
        }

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
                // With nothing owned, AllAsInt is 0.
                Assert.Equal(0, addons.AllAsInt);
                var pack = new GameObject("Pack");
                // A new GameObject starts active, so the enabler has switched the pack off.
                Assert.False(Enable(host.Container, addons, pack).activeSelf);
            }
        }

        [Fact]
        public void Addons_FollowTheDlcThePlatformReportsOwned()
        {
            var earlyBacker = new DLCDefinition("EarlyBackerPack");
            var settings = new PlatformManifest.PlatformSettingsWrapper(false, null, null, null, UnityEngine.ScriptableObject.CreateInstance<PlatformSettings>());
            // Only this test's own call grants the DLC.
            var platform = new FallbackPlatformManager(settings, new[] { earlyBacker }, new[] { earlyBacker });
            // The platform is initialized and its primary user requested synchronously, before the
            // add-on manager reads ownership.
            platform.Initialize().GetAwaiter().GetResult();
            platform.RequestPrimaryUser().GetAwaiter().GetResult();
            var addons = new AddonManager(platform);
            var changed = 0;
            addons.OnAddonChanged += () => changed++;
            var pack = new GameObject("Pack");
            var container = new Zenject.DiContainer();
            Enable(container, addons, pack);
            // Initialize and one frame are enough for ownership to be read, OnAddonChanged to fire
            // once, and the enabler to activate the pack.
            addons.Initialize();
            UnityEngine.FrameDriver.RunFrame();

            Assert.Equal(1, changed);
            Assert.True(pack.activeSelf);
            Assert.True(addons.OwnsAddons(Addon.EarlyBackerPack));
            Assert.False(addons.OwnsAddons(Addon.FollowsGameOnStore));
            // With only EarlyBackerPack owned, AllAsInt equals that add-on's value.
            Assert.Equal((int)Addon.EarlyBackerPack, addons.AllAsInt);
        }

        private class Achievement : IAchievementDefinition
        {
            public string Name { get; set; }
            /// <summary>
            /// Every achievement reports a maximum of 10, which GetMaxProgress passes through.
            /// </summary>
            public int MaxProgress => 10;
        }

        /// <summary>A platform achievement store that keeps what it is told, for every AchievementName.</summary>
        private class Achievements : Bitwave.Platform.IAchievementManager
        {
            public readonly Dictionary<string, int> Progress = new Dictionary<string, int>();
            public readonly HashSet<string> Done = new HashSet<string>();
            public bool Initialized { get; set; }
            public UniTask Initialize(CancellationToken cancellationToken = default) => UniTask.CompletedTask;
            /// <summary>
            /// Only names that are AchievementName members are known; any other name gives null.
            /// </summary>
            public IAchievementDefinition GetAchievement(AchievementKey key) =>
                Enum.IsDefined(typeof(AchievementName), key.Name) ? new Achievement { Name = key.Name } : null;
            public bool IsCompleted(AchievementKey key, NativeLocalUserKey user) => Done.Contains(key.Name);
            public int GetProgress(AchievementKey key, NativeLocalUserKey user) => Progress.GetValueOrDefault(key.Name);
            public UniTask Complete(AchievementKey key, NativeLocalUserKey user, CancellationToken cancellationToken = default)
            {
                // Completion must be for the primary user; any other user fails the test inside
                // the call.
                Assert.Equal(NativeLocalUserKey.PrimaryUser, user);
                Done.Add(key.Name);
                return UniTask.CompletedTask;
            }
            public UniTask SetProgress(AchievementKey key, NativeLocalUserKey user, int progress, CancellationToken cancellationToken = default)
            {
                Progress[key.Name] = progress;
                return UniTask.CompletedTask;
            }
        }

        [Fact]
        public void Achievements_PassToThePlatformOnceItIsReadyAndAreHarmlessWithoutOne()
        {
            using (var host = new GameHost())
            {
                // With no platform, the manager ignores calls and reports not completed and 0
                // progress.
                var none = host.Resolve<AchievementManager>();
                none.Complete(AchievementName.AttackCount);
                none.SetProgress(AchievementName.AttackCount, 3);
                Assert.False(none.IsCompleted(AchievementName.AttackCount));
                Assert.Equal(0, none.CurrentProgress(AchievementName.AttackCount));

                var platform = new Achievements();
                var manager = new PlatformManager(host.Resolve<PlatformInformation>(), platform, null, host.Resolve<IInputManager>(),
                    host.Resolve<IProcessLifetimeManager>(), host.Resolve<IUISelectionLayerStack>());
                // Calls made before the store is Initialized are held: two frames later none has
                // reached it.
                manager.Complete(AchievementName.AttackCount);
                manager.SetProgress(AchievementName.BurrowUp, 4);
                host.RunFrames(2);
                Assert.False(manager.IsCompleted(AchievementName.AttackCount));
                Assert.Empty(platform.Done);

                // Once the store is Initialized, the held calls reach it within two frames.
                platform.Initialized = true;
                host.RunFrames(2);
                Assert.True(manager.IsCompleted(AchievementName.AttackCount));
                Assert.False(manager.IsCompleted(AchievementName.BurrowUp));
                Assert.Equal(4, manager.CurrentProgress(AchievementName.BurrowUp));
                // The maximum comes from the definition's MaxProgress of 10.
                Assert.Equal(10, manager.GetMaxProgress(AchievementName.BurrowUp));
                manager.Dispose();
            }
        }

        /// <summary>A social service with presence whose sign-in fails a given number of times first.</summary>
        private class Social : ISocialManager, INativeLocalUser
        {
            /// <summary>
            /// Number of sign-ins left to fail; decremented on every attempt.
            /// </summary>
            public int FailuresLeft;
            public int SignIns;
            public bool Presence = true;
            public readonly List<string> Activities = new List<string>();
            public INativeLocalUser SignedInUser { get; private set; }
            public string Name => "Player";
            public NativeUserID NetworkID => null;
            /// <summary>
            /// Presence false makes the service report no support for activity presence.
            /// </summary>
            public bool SupportsFeature(SocialManagerFeature feature) => Presence && feature == SocialManagerFeature.ActivityPresence;
            public UniTask SignInPrimary(bool allowUI, CancellationToken cancellationToken = default)
            {
                SignIns++;
                // Post-decrement: with 1, the first attempt fails and leaves 0, so the second
                // succeeds.
                if (FailuresLeft-- > 0)
                {
                    return UniTask.FromException(new PlatformErrorException(SocialErrorCode.Connection));
                }
                SignedInUser = this;
                return UniTask.CompletedTask;
            }
            public UniTask SignOut(CancellationToken cancellationToken = default) => UniTask.CompletedTask;
            public UniTask<string> GetName(NativeUserID user, CancellationToken cancellationToken = default) => UniTask.FromResult("");
            public UniTask GetPermissions(NativeUserID user, List<UserPermissionResult> results, CancellationToken cancellationToken = default) => UniTask.CompletedTask;
            public UniTask GetBlockList(List<NativeUserID> results, CancellationToken cancellationToken = default) => UniTask.CompletedTask;
            public UniTask ViewProfile(NativeUserID user, CancellationToken cancellationToken = default) => UniTask.CompletedTask;
            public UniTask SetActivity(IActivityDefinition activity, DynamicActivityData data, CancellationToken cancellationToken = default)
            {
                Activities.Add(activity.Name);
                return UniTask.CompletedTask;
            }
            public UniTask StopCurrentActivity(ActivityResult result, CancellationToken cancellationToken = default)
            {
                Activities.Add("stop " + result);
                return UniTask.CompletedTask;
            }
        }

        private class Online : IConnectivityManager
        {
            /// <summary>
            /// Always initialized and reachable; subscribers to the connectivity event are never
            /// kept.
            /// </summary>
            public bool Initialized => true;
            public NetworkConnectivityStatus Status => NetworkConnectivityStatus.Reachable;
            public event Action<NetworkConnectivityStatus> OnConnectivityChanged { add { } remove { } }
            public UniTask Initialize(CancellationToken cancellationToken = default) => UniTask.CompletedTask;
        }

        [Fact]
        public void RichPresence_ReachesSignedInSocialsAndSignInIsRetriedWithBackOff()
        {
            using (var host = new GameHost())
            {
                // The host's own service has no socials, so these calls do nothing.
                var none = host.Resolve<SocialsService>();
                none.SetActivity(ActivityName.InMenus);
                none.StopCurrentActivity(ActivityResult.Completed);

                var quick = new Social();
                var late = new Social { FailuresLeft = 1 };
                var never = new Social { FailuresLeft = 9 };
                var silent = new Social { Presence = false };
                var socials = new SocialsService(host.Resolve<ActivityManifest>(), new Online(),
                    host.Resolve<IProcessLifetimeManager>(), new ISocialManager[] { quick, late, never, silent });
                // Two frames let the first sign-ins run: quick succeeds, while late and never
                // fail.
                host.RunFrames(2);
                socials.SetActivity(ActivityName.InMenus);
                host.RunFrames(1);
                Assert.Equal(new[] { "InMenus" }, quick.Activities);
                // late failed its first sign-in and silent lacks presence, so neither gets the
                // activity.
                Assert.Empty(late.Activities);
                Assert.Empty(silent.Activities);

                // A failed sign-in waits 30 s, then 60 s, and is given up after the third.
                FrameDriver.DeltaTime = 1f;
                // Each frame now advances 1 s, so frame counts read as seconds: 25 s after the
                // failure, late has not retried yet.
                host.RunFrames(25);
                Assert.Equal(1, late.SignIns);
                // By 35 s late has retried, signed in and received the current activity.
                host.RunFrames(10);
                Assert.Equal(new[] { "InMenus" }, late.Activities);
                // With 9 failures queued, never stops after its third attempt.
                host.RunFrames(120);
                Assert.Equal(3, never.SignIns);

                socials.StopCurrentActivity(ActivityResult.Completed);
                host.RunFrames(1);
                Assert.Equal(new[] { "InMenus", "stop Completed" }, quick.Activities);
                socials.Dispose();
                // DeltaTime is set back to 1/60 s so later frames run at the default rate.
                FrameDriver.DeltaTime = 1f / 60f;
            }
        }

        [Fact]
        public void Privileges_AskForConsentThroughThePopupsAndSaveIt()
        {
            using (var host = new GameHost())
            {
                var privileges = host.Resolve<IUserPrivilegeManager>();
                var settings = host.Resolve<IClientSettings>();
                var popup = (Component)host.Resolve<ISystemPopup>();
                // Mods are off, so GenericMods needs consent.
                settings.EnableMods = false;
                var changes = 0;
                privileges.OnPrivilegesChanged += () => changes++;

                // OnlineInteraction is granted without any UI.
                Assert.True(Run(host, privileges.RequestPrivilege(UserPrivilege.OnlineInteraction, false)));
                // Without UI allowed, the mods request fails at once.
                Assert.False(Run(host, privileges.RequestPrivilege(UserPrivilege.GenericMods, false)));

                // With UI allowed, the request opens the popup with the mods message; cancelling
                // returns false and leaves mods off.
                var declined = privileges.RequestPrivilege(UserPrivilege.GenericMods, true);
                host.RunFrames(2);
                Assert.Equal("Mods are disabled. Enable them?", popup.transform.Find("Message").GetComponent<TMPro.TMP_Text>().text);
                Click(popup, "CancelButton");
                host.RunFrames(2);
                Assert.False(Run(host, declined));
                Assert.False(settings.EnableMods);

                // Confirming returns true, saves EnableMods and raises one privileges change.
                var accepted = privileges.RequestPrivilege(UserPrivilege.GenericMods, true);
                host.RunFrames(2);
                Click(popup, "ConfirmButton");
                host.RunFrames(2);
                Assert.True(Run(host, accepted));
                Assert.True(settings.EnableMods);
                Assert.Equal(1, changes);
                // Now that mods are on, the request succeeds without UI.
                Assert.True(Run(host, privileges.RequestPrivilege(UserPrivilege.GenericMods, false)));
            }
        }

        /// <summary>
        /// Steps the host one frame at a time until the task completes, then takes its result.
        /// </summary>
        private static T Run<T>(GameHost host, UniTask<T> task)
        {
            var awaiter = task.GetAwaiter();
            // The 10-frame cap keeps a task that never completes from looping forever.
            for (var i = 0; i < 10 && !awaiter.IsCompleted; i++)
            {
                host.RunFrames(1);
            }
            return awaiter.GetResult();
        }

        /// <summary>
        /// Sends a pointer click straight to the named child's Button, without any raycast.
        /// </summary>
        private static void Click(Component view, string child) =>
            view.transform.Find(child).GetComponent<UnityEngine.UI.Button>().OnPointerClick(new PointerEventData(EventSystem.current));

        [Fact]
        public void PlatformLocalization_FollowsTheGamesLanguage()
        {
            using (var host = new GameHost())
            {
                var platform = host.Resolve<ILocalizationManager>();
                var localization = host.Resolve<ILocalizationHandler>();
                // Two frames let the platform localization initialize before it is checked.
                host.RunFrames(2);
                var languages = new List<PlatformLanguage>();
                // Records every platform language the event reports.
                platform.OnLanguageChanged += languages.Add;

                Assert.True(platform.Initialized);
                Assert.Equal(PlatformLanguage.English, platform.CurrentLanguage);
                Assert.Equal("Yes", platform.Localize("Common/Yes"));
                localization.SetCurrentLanguage(host.Resolve<ILanguageManifest>().GetForLanguageCode("fr"));
                // Switching the game to French raises the platform event once, with French, and
                // changes what Localize returns.
                Assert.Equal(new[] { PlatformLanguage.French }, languages);
                Assert.Equal("Oui", platform.Localize("Common/Yes"));
            }
        }
    }
}
