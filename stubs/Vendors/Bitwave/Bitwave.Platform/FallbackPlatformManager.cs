// Stand-in for Bitwave.Platform.FallbackPlatformManager: the store-less (DRM-free) platform, a local primary user that owns no DLC unless the caller names it as unlocked.
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem.Users;

namespace Bitwave.Platform
{
    public class FallbackPlatformManager : IPlatformManager
    {
        private readonly IPlatformSettings _settings;
        private readonly List<IDLCDefinition> _unlockedDLC;
        private LocalUser _primaryUser;
        private InputUser _primaryInputUser;

        /// <param name="allDLC">Every DLC that the game knows of.</param>
        /// <param name="unlockedDLC">The DLC that counts as owned; null owns none.</param>
        public FallbackPlatformManager(IPlatformSettings settings, IEnumerable<IDLCDefinition> allDLC, IEnumerable<IDLCDefinition> unlockedDLC)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _unlockedDLC = new List<IDLCDefinition>();
            if (unlockedDLC != null)
            {
                var known = new List<IDLCDefinition>(allDLC ?? Array.Empty<IDLCDefinition>());
                foreach (IDLCDefinition dlc in unlockedDLC)
                {
                    // Only the DLC that the game defines can be unlocked.
                    if (known.Contains(dlc))
                    {
                        _unlockedDLC.Add(dlc);
                    }
                }
            }
        }

        public string PlatformName => "Fallback";

        public bool Initialized { get; private set; }

        public INativeLocalUser PrimaryUser => _primaryUser;

        public PlatformLanguage PlatformLanguage => PlatformLanguageUtility.FromUnityLanguage(Application.systemLanguage);

        public UniTask Initialize(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Initialized = true;
            return UniTask.CompletedTask;
        }

        public UniTask RequestPrimaryUser(CancellationToken cancellationToken = default)
        {
            if (!Initialized)
            {
                return UniTask.FromException(new PlatformErrorException(PlatformErrorCode.Initialization, "The fallback platform is not initialized."));
            }
            _primaryUser ??= new LocalUser(Environment.UserName, new FallbackUserID(Guid.NewGuid().ToString("N")));
            return UniTask.CompletedTask;
        }

        public void AssociateInputUser(InputUser inputUser) => _primaryInputUser = inputUser;

        public bool SupportsFeature(PlatformFeature feature) => false;

        public UniTask<MaskProfanityResult> MaskProfanity(string text, MaskProfanityParameters parameters, CancellationToken cancellationToken = default) =>
            UniTask.FromException<MaskProfanityResult>(NotSupported(PlatformFeature.MaskingProfanity));

        public UniTask<string> ShowVirtualKeyboard(VirtualKeyboardArgs arguments, CancellationToken cancellationToken = default) =>
            UniTask.FromException<string>(NotSupported(PlatformFeature.VirtualKeyboard));

        /// <summary>The fallback has no store ids; it parses none.</summary>
        public NativeUserID TryParseNativeNetworkID(string value) => null;

        /// <summary>Without a platform account there is no platform restriction: a signed-in primary user has every privilege.</summary>
        public UniTask<bool> RequestPrivilege(RequestPrivilegeParams parameters, CancellationToken cancellationToken = default) =>
            UniTask.FromResult(_primaryUser != null && parameters.User == LocalUserKey.PrimaryUser);

        public UniTask GetAllOwnedDLC(NativeLocalUserKey user, List<IDLCDefinition> results, CancellationToken cancellationToken = default)
        {
            if (_primaryUser == null || user != NativeLocalUserKey.PrimaryUser)
            {
                if (_settings.ThrowOnNonNativeUserInCalls)
                {
                    return UniTask.FromException(new ArgumentException($"User {user.Index} is not signed in on the fallback platform.", nameof(user)));
                }
                return UniTask.CompletedTask;
            }
            results.AddRange(_unlockedDLC);
            return UniTask.CompletedTask;
        }

        public void Dispose()
        {
            Initialized = false;
            _primaryUser = null;
        }

        private static PlatformErrorException NotSupported(PlatformFeature feature) =>
            new PlatformErrorException(PlatformErrorCode.NotSupported, $"The fallback platform does not support {feature}.");

        private sealed class LocalUser : INativeLocalUser
        {
            public LocalUser(string name, NativeUserID networkID)
            {
                Name = name;
                NetworkID = networkID;
            }

            public string Name { get; }

            public NativeUserID NetworkID { get; }
        }

        private sealed record FallbackUserID(string Value) : NativeUserID
        {
            public override bool Valid => !string.IsNullOrEmpty(Value);

            public override string StringValue => Value;
        }
    }
}
