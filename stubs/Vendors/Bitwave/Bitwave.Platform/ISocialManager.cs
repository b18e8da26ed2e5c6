// Stand-in for Bitwave.Platform.ISocialManager and its permission types: a social service's sign-in, names, permissions, block list, profile and presence.
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Bitwave.Platform
{
    public interface ISocialManager
    {
        /// <summary>Null while nobody is signed in.</summary>
        INativeLocalUser SignedInUser { get; }

        bool SupportsFeature(SocialManagerFeature feature);

        UniTask SignInPrimary(bool allowUI, CancellationToken cancellationToken = default);

        UniTask SignOut(CancellationToken cancellationToken = default);

        UniTask<string> GetName(NativeUserID user, CancellationToken cancellationToken = default);

        UniTask GetPermissions(NativeUserID user, List<UserPermissionResult> results, CancellationToken cancellationToken = default);

        UniTask GetBlockList(List<NativeUserID> results, CancellationToken cancellationToken = default);

        UniTask ViewProfile(NativeUserID user, CancellationToken cancellationToken = default);

        UniTask SetActivity(IActivityDefinition activity, DynamicActivityData data, CancellationToken cancellationToken = default);

        UniTask StopCurrentActivity(ActivityResult result, CancellationToken cancellationToken = default);
    }

    public enum SocialManagerFeature
    {
        ActivityPresence,
        CheckPermissions,
        GetBlockList,
        GetName,
        GetParticularUserName = GetName,
        ViewProfile
    }

    /// <summary>Indexes arrays, so the values run 0..Count-1.</summary>
    public enum UserPermission
    {
        Speaking,
        ShowOnlineStatus,
        PlayOnline,
        ViewProfile,
        PlayMultiplayer
    }

    public enum UserPermissionDenyReason
    {
        None,
        Unknown,
        MuteListRestrictsTarget,
        BlockListRestrictsTarget
    }

    public struct UserPermissionResult
    {
        public UserPermission Permission;
        public UserPermissionDenyReason DenyReason;
    }
}
