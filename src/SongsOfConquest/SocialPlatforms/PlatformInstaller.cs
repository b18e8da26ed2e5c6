/*
 * Brings up the platform services in two stages and then hands them to a Zenject container.
 * EarlyInitialize sets up localization, logs system info and starts Steam. If Steam reports an
 * initialization error, it swaps in a fallback platform manager, then records a
 * PlatformInformation snapshot; repeated or concurrent calls only wait for that to finish.
 * Initialize runs the early stage, then creates the process lifetime, file system, achievement,
 * connectivity, Discord, Epic and mod managers in sequence, all kept in static fields. Install
 * binds whatever those fields hold, so it belongs after Initialize.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Bitwave;
using Bitwave.Platform;
using Bitwave.Platform.Discord;
using Bitwave.Platform.EOS;
using Bitwave.Platform.EOS.Social;
using Bitwave.Platform.ModIO;
using Bitwave.Platform.Steam;
using Fennelia.Utilities;
using Cysharp.Threading.Tasks;
using Zenject;
using ActivityManifest = Bitwave.Platform.ActivityManifest;
using AchievementManifest = Bitwave.Platform.AchievementManifest;
using UnityEngine;
using DLCDefinition =  Bitwave.Platform.DLCDefinition;

namespace SongsOfConquest.SocialPlatforms
{
    /// <summary>
    /// Every manager lives in a static field, so there is one shared set per process, and each
    /// container passed to Install receives the same instances.
    /// </summary>
    public static class PlatformInstaller
    {
        /// <summary>
        /// Initializing is set before the first await, so a second caller arriving part-way through
        /// waits instead of starting Steam a second time.
        /// </summary>
        private enum EarlyInitializationState
        {
            Uninitialized,
            Initializing,
            Initialized
        }

        private static EarlyInitializationState EarlyInitialization = EarlyInitializationState.Uninitialized;
        public static string EOSLaunchConnectString { get; private set; } = null;

        /// <summary>
        /// Assigned once, at the very end of EarlyInitialize, and null before that.
        /// </summary>
        public static PlatformInformation PlatformInformation { get; private set; }
        /// <summary>
        /// Set only after every step of Initialize has succeeded; an exception leaves it false, so
        /// a later call runs the sequence again, with the early stage and the process lifetime
        /// object reused.
        /// </summary>
        private static bool Initialized = false;
        private static ILocalizationManager LocalizationManager;
        public static IPlatformManager PlatformManager;
        private static PlatformManifest.PlatformSettingsWrapper PlatformSettings;
        public static IFileSystemManager FileSystemManager;
        private static ActivityManifest ActivityManifest;
        private static Bitwave.Platform.IAchievementManager AchievementManager;
        private static AchievementManifest AchievementManifest;
        /// <summary>
        /// The Steam platform manager seen as a social manager; cleared to null when the fallback
        /// platform is used.
        /// </summary>
        private static ISocialManager MainSocialManager;
        /// <summary>
        /// Holds only the extra social managers whose Initialize finished without a tolerated
        /// error.
        /// </summary>
        private static List<ISocialManager> SocialManagers;
        private static IPlayerPrefs PlayerPrefs;
        private static IModManager ModManager;
        private static IProcessLifetimeManager ProcessLifetimeManager;
        private static IConnectivityManager ConnectivityManager;
        /// <summary>
        /// Not assigned during initialization; Install substitutes a NoPlayerSessionManager when it
        /// is still null.
        /// </summary>
        private static IPlayerSessionManager PlayerSessionManager;

        public static async UniTask EarlyInitialize(PlatformManifest manifest, CancellationToken cancellationToken = default)
        {
            // If early initialization has already happened, wait until its complete.
            if (EarlyInitialization != EarlyInitializationState.Uninitialized)
            {
                // As we do not wish to inflict default work on the caller, allow for awaiting full initialization.
                await UniTask.WaitUntil(() => EarlyInitialization == EarlyInitializationState.Initialized, PlayerLoopTiming.TimeUpdate, cancellationToken);
                // Waiters return once the first caller reaches Initialized, and stop early only if
                // their own token is cancelled.
                return;
            }

            // Set initialization state. Needed to prevent double initialization.
            EarlyInitialization = EarlyInitializationState.Initializing;

            // Log
            Bitwave.Logger.LogLevel = LogLevel.Information;

            // Used if steam initialization fails.
            bool useFallback = false;

            // Localization
            LocalizationManager = new PlatformLocalizationManager();

            // Dump info to console / editor log file.
            LogSystemInformationText();

            // Platform.
            // 1.Determine platform settings.
            string platform = null;
            PlatformSettings = manifest.GetPlatformSettings(platform);

            // Prepare platform info that can be read by assets / systems without an explicit dependency.
            var platformTheory = Application.platform switch
            {
                RuntimePlatform.OSXEditor => Platform.Mac,
                RuntimePlatform.OSXPlayer => Platform.Mac,
                _ => Platform.Windows
            };
            // Defaults that describe a non-Steam run; the Steam path below overwrites the vendor,
            // and the fallback path resets it.
            var standaloneVendor = StandaloneVendor.None;
            string betaName = "";
            bool isBigPictureMode = false;

            // Stays null here and is passed unchanged to the fallback manager.
            IEnumerable<IDLCDefinition> unlockedDLC = null;
            
            // 2.Initialize platform.
            PlatformManager = new SteamManager(PlatformSettings, PlatformSettings.SteamPlatformSettings, manifest.DLCManifest.Assets);
            // The Steam manager doubles as the main social manager until a fallback replaces it.
            MainSocialManager = (SteamManager) PlatformManager;
            standaloneVendor = StandaloneVendor.Steam;

            if (!useFallback)
            {
                PlatformLogger.LogVerbose($"Initializing platform {PlatformManager.PlatformName}");
                try
                {
                    // Only a PlatformErrorException carrying the Initialization code switches to
                    // the fallback; any other platform error is rethrown to the caller.
                    await PlatformManager.Initialize(cancellationToken);
                }
                catch (PlatformErrorException e)
                {
                    if (e.Error.Is(PlatformErrorCode.Initialization))
                    {
                        PlatformLogger.LogWarn("Initialization failed (in an expected way). Using fallback platform.");
                        useFallback = true;
                    }
                    else 
                        throw;
                }
            }

            // These reads happen before the fallback swap below, so PlatformManager is still the
            // SteamManager here even after its initialization failed; a missing beta branch name
            // becomes an empty string.
            betaName = ((SteamManager) PlatformManager).BetaBranchName ?? "";
            isBigPictureMode = ((SteamManager) PlatformManager).IsSteamInBigPictureMode;
            if (((SteamManager) PlatformManager).IsRunningOnSteamDeck)
            {
                // A Steam Deck report overrides the Mac or Windows guess taken from
                // Application.platform, where only the OSX editor and player map to Mac.
                platformTheory = Platform.SteamDeck;
            }

            if (useFallback)
            {
                // The fallback clears the Steam vendor and the main social manager, and replaces
                // the Steam instance with a FallbackPlatformManager built from the same settings
                // and DLC assets.
                MainSocialManager = null;
                standaloneVendor = StandaloneVendor.None;
                PlatformLogger.LogVerbose($"Initializing fallback platform");
                PlatformManager = new FallbackPlatformManager(PlatformSettings, manifest.DLCManifest.Assets, unlockedDLC);
                await PlatformManager.Initialize(cancellationToken);
            }
            
            // Assigned just before the state flips to Initialized, so callers released by the
            // WaitUntil above find it populated.
            PlatformInformation = new PlatformInformation(platformTheory, standaloneVendor, betaName, isBigPictureMode);
            EarlyInitialization = EarlyInitializationState.Initialized;
        }

        public static async UniTask Initialize(PlatformManifest manifest, CancellationToken cancellationToken = default)
        {
            // Returns immediately only after a previous call has run to completion.
            if (Initialized)
            {
                return;
            }
            
            // Awaited first because the managers created below take PlatformManager,
            // LocalizationManager or PlatformSettings from it.
            await EarlyInitialize(manifest, cancellationToken);
            
            // Created at most once: DontDestroyOnLoad keeps the hosting GameObject alive across
            // scene loads, and the null check lets a repeated Initialize reuse it.
            if (ProcessLifetimeManager == null)
            {
                var go = new GameObject("UnityProcessLifetimeManager");
                UnityEngine.Object.DontDestroyOnLoad(go);
                ProcessLifetimeManager = go.AddComponent<UnityProcessLifetimeManager>();
            }
            
            // Saves use manual slots only; the file system manager is built on the active platform
            // manager, and the primary user is requested before the file system is initialized.
            FileSystemManager = new LocalFileSystemManager(new LocalFileSystemManager.Settings(LocalFileSystemManager.SaveSlotConfiguration.ManualOnly), PlatformManager);
            await PlatformManager.RequestPrimaryUser(cancellationToken);
            await FileSystemManager.Initialize(cancellationToken);

            ActivityManifest = manifest.ActivityManifest;
            AchievementManifest = manifest.AchievementManifest;
            // Always built against SteamManager, which is null when the fallback platform is active.
            AchievementManager = new SteamAchievementManager(PlatformManager as SteamManager, manifest.AchievementManifest.Assets);
            if (AchievementManager != null)
            {
                // Started without awaiting so Initialize carries on; if the helper hits a Steam
                // native error it clears AchievementManager, which Install checks before binding.
                InitializeAchievementManager().Forget();
            }

            ConnectivityManager = new UnityConnectivityManager();
            await ConnectivityManager.Initialize(cancellationToken);

            SocialManagers = new List<ISocialManager>(4);
            
            try
            {
                // Discord is optional: a missing native DLL or a connection error is logged and
                // the manager is left out of SocialManagers, while any other platform error aborts
                // Initialize.
                var discordManager = new DiscordSocialManager(
                    PlatformManager,
                    LocalizationManager,
                    manifest.DiscordSettings);
                await discordManager.Initialize(cancellationToken);
                SocialManagers.Add(discordManager);
            }
            catch (DllNotFoundException)
            {
                PlatformLogger.LogError("Failed to load Discord DLL. This should not happen, but is temporarily ignored.");
            }
            catch (PlatformErrorException e)
            {
                if (e.Error.Is(SocialErrorCode.Connection))
                {
                    PlatformLogger.LogWarn("Failed to initialize Discord. It may not be running or we are offline.");
                }
                else 
                    throw;
            }

            // The Epic manager is constructed outside the try, so only errors from its Initialize
            // get the Discord-style tolerance; it also receives the file system manager created
            // above.
            var epicManager = new EpicSocialManager(PlatformManager, LocalizationManager, PlatformSettings.GetNativeSettings<IEpicPlatformSettings>(), FileSystemManager);
            PlatformLogger.LogVerbose("Initializing EpicSocialManager...");
            try
            {
                await epicManager.Initialize(cancellationToken);
                SocialManagers.Add(epicManager);
              }
            catch (DllNotFoundException)
            {
                PlatformLogger.LogError("Failed to load Epic DLL. This should not happen, but is temporarily ignored.");
            }
            catch (PlatformErrorException e)
            {
                if (e.Error.Is(SocialErrorCode.Connection))
                {
                    PlatformLogger.LogWarn("Failed to initialize Epic Social.");
                }
                else 
                    throw;
            }

            if (PlatformInformation.StandaloneVendor == StandaloneVendor.WindowsStore)
            {
                ModIO.Util.Utility.ForceSetPlatformHeader(global::RestApiPlatform.WindowsStore);
            }
            // The browser component is found among the children of the manifest's prefab; the mod
            // manager shares the platform, file system and localization managers created above.
            ModManager = new ModIOManager(manifest.ModIOSettings, manifest.ModIOBrowserPrefab.GetComponentInChildren<ModIOBrowser.Browser>(), PlatformManager, FileSystemManager, manifest.FileSystemSettings, LocalizationManager);
            await ModManager.Initialize(cancellationToken);

            Initialized = true;
        }

        /// <summary>
        /// Wraps achievement manager initialization with additional exception handling to allow for leniency.
        /// Achievement incompatibilities may still break the system, but we don't want it to be fatal for now.
        /// </summary>
        private static async UniTask InitializeAchievementManager()
        {
            try
            {
                await AchievementManager.Initialize();
            }
            catch (Exception e)
            {
                bool throwException = true;
                
                // Only a SteamNativeException is swallowed: it is logged and AchievementManager is
                // nulled, so Install skips that binding. Every other exception is rethrown into
                // the task that Initialize did not await.
                if (e is SteamNativeException steamNative)
                {
                    Debug.LogException(steamNative);
                    PlatformLogger.LogError("Failed to initialize Steam achievements. Until achievements are fully implemented on Steamworks this is acceptable.");
                    AchievementManager = null;
                    throwException = false;
                }
                
                if (throwException)
                    throw;
            }
        }

        /// <summary>
        /// Binds the instances held in the static fields at the moment of the call; only the
        /// platform social manager, the achievement manager and player prefs are bound
        /// conditionally.
        /// </summary>
        public static void Install(DiContainer container)
        {
            container.BindInterfacesAndSelfTo<ILocalizationManager>().FromInstance(LocalizationManager);
            // The platform manager is also bound as IDisposable, so the container disposes it
            // along with its other disposables.
            container.Bind(typeof(IPlatformManager), typeof(IDisposable)).FromInstance(PlatformManager);
            if (PlatformManager is ISocialManager socialManager)
            {
                container.Bind<ISocialManager>().FromInstance(socialManager);
            }
            container.BindInstance(PlatformInformation).AsSingle();
            container.BindInstance(ProcessLifetimeManager).AsSingle();
            container.BindInterfacesAndSelfTo<IFileSystemManager>().FromInstance(FileSystemManager);
            container.BindInstance(ConnectivityManager).AsSingle();
            container.BindInstance(AchievementManifest).AsSingle();
            // AchievementManager is no longer initialized on all platforms, so it has to be conditionally injected.
            if (AchievementManager != null)
            {
                container.BindInterfacesAndSelfTo<Bitwave.Platform.IAchievementManager>().FromInstance(AchievementManager);
            }
            container.BindInstance(ActivityManifest).AsSingle();
            // These conditional ISocialManager bindings hand the main social manager only to
            // UserRelationshipManager and PlatformUtility. The loop below adds each extra social
            // manager without a condition, so array injections collect them together.
            container.BindInstance(MainSocialManager).WhenInjectedInto<UserRelationshipManager>();
            container.BindInstance(MainSocialManager).WhenInjectedInto<PlatformUtility>();
            foreach (ISocialManager s in SocialManagers)
            {
                container.BindInterfacesAndSelfTo<ISocialManager>().FromInstance(s);
            }
            container.BindInterfacesAndSelfTo<SocialsService>().AsSingle();
            if (PlayerPrefs != null)
            {
                container.BindInterfacesAndSelfTo<IPlayerPrefs>().FromInstance(PlayerPrefs);
            }
            container.BindInterfacesAndSelfTo<IModManager>().FromInstance(ModManager);
            if (PlayerSessionManager == null)
            {
                // The substitute is stored in the field, so every later Install call binds the
                // same instance.
                PlayerSessionManager = new NoPlayerSessionManager();
            }
            container.Bind<IPlayerSessionManager>().FromInstance(PlayerSessionManager);
        }

        private static void LogSystemInformationText()
        {
            // The StringBuilder comes from Unity's generic pool and goes back when poolContext is
            // disposed at method exit; Clear runs first because a pooled builder may still hold
            // text from its previous use.
            using var poolContext = UnityEngine.Pool.GenericPool<System.Text.StringBuilder>.Get(out var builder);
            builder.Clear();
            builder.Append("Dumping system info");
            builder.Append("\n");
            builder.Append("CLI Args");
            builder.Append("\n");
            builder.Append("\t" + string.Join(' ', Environment.GetCommandLineArgs()));
            builder.Append("\n");
            builder.Append("App Info");
            builder.Append("\n");
            builder.Append("\t" + $"Name: {SystemInfo.AppName}");
            builder.Append("\n");
            builder.Append("\t" + $"BundleId: {SystemInfo.BundleID}");
            builder.Append("\n");
            builder.Append("\t" + $"Version: {SystemInfo.Version}");
            builder.Append("\n");
            builder.Append("\t" + $"Device Language: {SystemInfo.DeviceLanguage}");
            builder.Append("\n");
            builder.Append("\t" + $"Platform: {SystemInfo.Platform}");
            builder.Append("\n");
            builder.Append("\t" + $"Target FPS: {SystemInfo.TargetFramerate}");
            builder.Append("\n");
            builder.Append("\n");
            builder.Append("Build Info");
            builder.Append("\n");
            builder.Append("\t" + $"Branch: {SystemInfo.CloudBuildInfo.gitBranch}");
            builder.Append("\n");
            builder.Append("\t" + $"SHA1: {SystemInfo.CloudBuildInfo.gitHash}");
            builder.Append("\n");
            builder.Append("\t" + $"Unity Version: {SystemInfo.CloudBuildInfo.unityVersion}");
            builder.Append("\n");
            builder.Append("\t" + $"Build Config: {SystemInfo.CloudBuildInfo.buildConfig}");
            builder.Append("\n");
            builder.Append("\t" + $"Build Number: {SystemInfo.CloudBuildInfo.buildNumber}");
            builder.Append("\n");
            builder.Append("\t" + $"Platform: {SystemInfo.CloudBuildInfo.platform}");
            builder.Append("\n");
            
            // The whole dump goes out as one multi-line Info message.
            PlatformLogger.LogInfo(builder.ToString());
        }
    }
}
