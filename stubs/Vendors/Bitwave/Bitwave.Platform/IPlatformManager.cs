// Stand-in for Bitwave.Platform.IPlatformManager and its argument types: the store platform's user, features, privileges, DLC and language.
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine.InputSystem.Users;

namespace Bitwave.Platform
{
    public interface IPlatformManager : IAsyncInitializable, IDisposable
    {
        string PlatformName { get; }

        INativeLocalUser PrimaryUser { get; }

        PlatformLanguage PlatformLanguage { get; }

        UniTask RequestPrimaryUser(CancellationToken cancellationToken = default);

        /// <summary>Pairs the game's input user with the platform's primary user.</summary>
        void AssociateInputUser(InputUser inputUser);

        bool SupportsFeature(PlatformFeature feature);

        UniTask<MaskProfanityResult> MaskProfanity(string text, MaskProfanityParameters parameters, CancellationToken cancellationToken = default);

        /// <summary>Returns null when the text is not a network id of this platform.</summary>
        NativeUserID TryParseNativeNetworkID(string value);

        UniTask<bool> RequestPrivilege(RequestPrivilegeParams parameters, CancellationToken cancellationToken = default);

        UniTask<string> ShowVirtualKeyboard(VirtualKeyboardArgs arguments, CancellationToken cancellationToken = default);

        /// <summary>Adds to <paramref name="results"/> each DLC that the user owns.</summary>
        UniTask GetAllOwnedDLC(NativeLocalUserKey user, List<IDLCDefinition> results, CancellationToken cancellationToken = default);
    }

    public enum PlatformFeature
    {
        MaskingProfanity,
        VirtualKeyboard
    }

    public enum ProfanityContext
    {
        UntrustedUserInput
    }

    public struct MaskProfanityParameters
    {
        public ProfanityContext ProfanityContext;
    }

    public struct MaskProfanityResult
    {
        public string ResultString;
    }

    public enum UserPrivilege
    {
        GenericMods,
        GenericUGC,
        OnlineInteraction,
        PublicInteractWithUGC
    }

    public struct RequestPrivilegeParams
    {
        public LocalUserKey User;
        public UserPrivilege Privilege;
        public bool AllowUI;
    }

    public enum VirtualKeyboardType
    {
        Default,
        Email,
        NumbersAndPunctuation,
        Password
    }

    public class VirtualKeyboardArgs
    {
        public VirtualKeyboardType Type;
        public bool Multiline;
        public string Title;
        public string Text;
        public string Placeholder;
        public PlatformLanguage Language;
        public int MaxLength;
    }
}
