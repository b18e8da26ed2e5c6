using System.Collections.Generic;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;

namespace SongsOfConquest.SocialPlatforms
{
    // Handles the state of local and remote users in relation to us. 
    // Mute / Block / Report / Add Friends / Invite / Accept Invite
    // These do not load all the friends like Bitwave.Platform.Social does, instead, we only interact with users we know about.

    public enum UserRelationshipManagerAction
    {
        /// <summary>
        /// Mute and block are local only. Report and ViewProfile go through the platform.
        /// </summary>
        MuteLocally,
        BlockLocally,
        Report,
        ViewProfile
    }

    public enum UserPermissionDenyReason
    {
	    /// <summary>
	    /// None goes with a granted permission.
	    /// </summary>
	    None,
        Unknown,
        MuteListRestrictsTarget,
        BlockListRestrictsTarget,
        TargetIsDRMFree,
        TargetRequiresDRM
    }
    
    /// <summary>
    /// Users must be registered before they can be looked up. UnregisterAll clears them all, for
    /// example when leaving a game.
    /// </summary>
    public interface IUserRelationshipManager
    {
        public bool IsRegistered(NativeUserID user);
        public UniTask RegisterUser(NativeUserID user, string name, CancellationToken cancellationToken = default);
        public void UnregisterUser(NativeUserID user);
        public void UnregisterAll();
        public void ReportAsRecentlyPlayed(IEnumerable<NativeUserID> users);

        /// <summary>
        /// When false is returned, reason says why, for example a block or a DRM mismatch.
        /// </summary>
        public bool HasPermission(NativeUserID targetUser, UserPermission permission, out UserPermissionDenyReason reason);

        public bool IsMutedLocally(NativeUserID user);
        public bool IsBlockedLocally(NativeUserID user);

        /// <summary>
        /// Returns the name shown for the user. SetDisplayUserName replaces it.
        /// </summary>
        public DecoratedUserName GetDisplayUserName(NativeUserID networkID);
        public void SetDisplayUserName(NativeUserID networkID, DecoratedUserName name);


        /// <summary>
        /// Check this before offering an action in the UI.
        /// </summary>
        public bool CanPerformAction(UserRelationshipManagerAction action, NativeUserID targetUser);
        public void SetMutedLocally(NativeUserID targetUser, bool muted);
        public void SetBlockedLocally(NativeUserID targetUser, bool blocked);
        public UniTask ViewProfile(NativeUserID targetUser, CancellationToken cancellationToken = default);
    }
}
