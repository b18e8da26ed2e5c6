// Stand-in for Bitwave.Platform.Steam: Steam is not running here, so SteamManager's Initialize fails with PlatformErrorCode.Initialization and its achievements cannot start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine.InputSystem.Users;

namespace Bitwave.Platform.Steam
{
    public sealed record SteamUserID(ulong Value) : NativeUserID
    {
        public override bool Valid => Value != 0;

        public override string StringValue => Value.ToString(CultureInfo.InvariantCulture);
    }

    public class SteamNativeException : Exception
    {
        public SteamNativeException(string message) : base(message)
        {
        }
    }

    public class SteamManager : OfflineSocialManager, IPlatformManager
    {
        public SteamManager(IPlatformSettings settings, ISteamPlatformSettings steamSettings, IEnumerable<IDLCDefinition> allDLC)
            : base("Steam", PlatformErrorCode.Initialization)
        {
        }

        public string PlatformName => "Steam";

        /// <summary>Null: Steam reports no beta branch while it is not running.</summary>
        public string BetaBranchName => null;

        /// <summary>
        /// Always false, as is IsRunningOnSteamDeck, because neither can be read while Steam is not
        /// running.
        /// </summary>
        public bool IsSteamInBigPictureMode => false;

        public bool IsRunningOnSteamDeck => false;

        public INativeLocalUser PrimaryUser => null;

        public PlatformLanguage PlatformLanguage => PlatformLanguage.Unknown;

        public UniTask RequestPrimaryUser(CancellationToken cancellationToken = default) => Fail();

        /// <summary>Without a running Steam there is no Steam user to pair the input user with.</summary>
        public void AssociateInputUser(InputUser inputUser)
        {
        }

        /// <summary>
        /// Reports every feature as unsupported while Steam is not running.
        /// </summary>
        bool IPlatformManager.SupportsFeature(PlatformFeature feature) => false;

        public UniTask<MaskProfanityResult> MaskProfanity(string text, MaskProfanityParameters parameters, CancellationToken cancellationToken = default) => Fail<MaskProfanityResult>();

        /// <summary>Steam ids are 64-bit numbers; parsing needs no running Steam.</summary>
        public NativeUserID TryParseNativeNetworkID(string value) =>
            ulong.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out ulong id) && id != 0 ? new SteamUserID(id) : null;

        public UniTask<bool> RequestPrivilege(RequestPrivilegeParams parameters, CancellationToken cancellationToken = default) => Fail<bool>();

        public UniTask<string> ShowVirtualKeyboard(VirtualKeyboardArgs arguments, CancellationToken cancellationToken = default) => Fail<string>();

        public UniTask GetAllOwnedDLC(NativeLocalUserKey user, List<IDLCDefinition> results, CancellationToken cancellationToken = default) => Fail();

        /// <summary>Store membership needs a running Steam.</summary>
        public bool IsPrimaryUserInSource(ulong sourceId) => throw NotRunning();

        public void Dispose()
        {
        }
    }

    public class SteamAchievementManager : IAchievementManager
    {
        private readonly SteamManager _steamManager;
        private readonly Dictionary<string, IAchievementDefinition> _definitions = new Dictionary<string, IAchievementDefinition>();

        public SteamAchievementManager(SteamManager steamManager, IEnumerable<IAchievementDefinition> definitions)
        {
            _steamManager = steamManager;
            foreach (IAchievementDefinition definition in definitions ?? Array.Empty<IAchievementDefinition>())
            {
                _definitions[definition.Name] = definition;
            }
        }

        public bool Initialized => false;

        public UniTask Initialize(CancellationToken cancellationToken = default) =>
            UniTask.FromException(new SteamNativeException("Steam user stats are unavailable: Steam is not running."));

        public IAchievementDefinition GetAchievement(AchievementKey key) =>
            key.Name != null && _definitions.TryGetValue(key.Name, out IAchievementDefinition definition) ? definition : null;

        public bool IsCompleted(AchievementKey key, NativeLocalUserKey user) => throw NotRunning();

        public int GetProgress(AchievementKey key, NativeLocalUserKey user) => throw NotRunning();

        public UniTask Complete(AchievementKey key, NativeLocalUserKey user, CancellationToken cancellationToken = default) => UniTask.FromException(NotRunning());

        public UniTask SetProgress(AchievementKey key, NativeLocalUserKey user, int progress, CancellationToken cancellationToken = default) => UniTask.FromException(NotRunning());

        private static PlatformErrorException NotRunning() => new PlatformErrorException(PlatformErrorCode.Initialization, "Steam is not running.");
    }
}
