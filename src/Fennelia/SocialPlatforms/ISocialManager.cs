using System;
using Fennelia.Utilities;

namespace Fennelia.SocialPlatforms {
    /// <summary>
    /// This interface defines the API for interacting with the existing platform (i.e. Epic Online Services, Steam, GOG, Oculus, etc...) SDKs from the game.
    /// </summary>
    [Obsolete("Use Bitwave.Platform.IPlatformManager instead.")]
    public interface ISocialManager {
        /// <summary>
        /// Invoke when local user authentication changes.
        /// </summary>
        Action OnAuthenticationChanged { get; set; }

        /// <summary>
        /// Determines if logged into the platform.
        /// </summary>
        bool IsLoggedIn { get; }

        /// <summary>
        /// Get a unique user id.
        /// </summary>
        string userId { get; }

        /// <summary>
        /// Get the nickname (i.e. Steam Nickname)
        /// </summary>
        string GetNickname();

        /// <summary>
        /// Set the nickname (i.e. Steam Nickname).  This could be a no-op if not supported on a platform.
        /// </summary>
        void SetNickname(string nickname);

        /// <summary>
        /// Determines if the platform supports changing the user's nickname or display name.
        /// </summary>
        bool CanSetNickname();

        /// <summary>
        /// The platform name, which is useful for platforms that can be used to cross-play.
        /// </summary>
        string PlatformName { get; }
        
        /// <summary>
        /// For display purposes, a simplistic method for indicating the platform or storefront.
        /// </summary>
        string CurrentBetaName { get; }

        /// <summary>
        /// Determines if the platform support sending invites to friends.  Could be a no-op if not supported.
        /// </summary>
        bool CanInviteFriends { get; }

        /// <summary>
        /// Determines if the platform support setting the session as joinable. Could be a no-op if not supported.
        /// </summary>
        bool CanSetAsJoinable { get; }

        /// <summary>
        /// Invite a friend with overlay.  This may not be supported on all platforms.
        /// </summary>
        /// <param name="connectString">The connect string is consumed as the CommandLine parameter when accepting a friend invite.</param>
        void InviteFriendWithOverlay(string connectString);

        /// <summary>
        /// Invoke if a game invite is accepted through the Platform Overlay.  This may not be supported on all platforms.
        /// </summary>
        public Action<string> OnGameInviteAccepted { get; set; }

        /// <summary>
        /// Set session as joinable (i.e. Steam Friends Join) which allows game invites and "join game via overlay".  This may not be supported on all platforms.
        /// </summary>
        /// <param name="connectString">Set the connection string to allow players to join.</param>
        void SetAsJoinable(string connectString);
        
        /// <summary>
        /// Reverses SetAsJoinable, so invites and joining via the overlay are no longer offered.
        /// </summary>
        void SetAsNotJoinable();

        /// <summary>
        /// Some platform may provide commandline arguments for connecting from the platform UI/overlay.  This could be a no-op if not supported on a platform.
        /// </summary>
        string[] CommandLineArguments { get; }

        /// <summary>
        /// Determines if the user has an installed add-on or DLC.  Could be a no-op if not supported on a platform.
        /// </summary>
        /// <param name="addonIdentifier">In this context, the bundle or add-on identifier is generic term for indicating DLC from each platform's perspective.  For example, this would be the item offer id for EOS.</param>
        Async<bool> IsDLCInstalledAsync(string addonIdentifier);

        /// <summary>
        /// Reports the installed add-ons as a single string asynchronously.
        /// </summary>
        Async<string> GetAllInstalledDLC();

        /// <summary>
        /// Shared for EOS Only: Gets linked user's name for player.  Can be user provided name or Epic.  This could be a no-op if not supported on a platform.
        /// </summary>
        string EpicUserName { get; }

        //** Shared for EOS Only **//
        /// <summary>
        /// Shared for EOS Only: Determines if the local user is logged into the EOS Auth Profile (E-Mail/Password, Microsoft, Google, Facebook, Apple, etc...)
        /// </summary>
        bool IsLoggedIntoEpicOnlineServices();

        /// <summary>
        /// Shared for EOS Only: Determines if the local user is eligable to link their profile with Epic (E-Mail/Password, Microsoft, Google, Facebook, Apple, etc...)
        /// </summary>
        bool CanLinkWithEpicOnlineServices();

        /// <summary>
        /// Shared for EOS Only: Attempt to link the local user profile with Epic for cross-play or if allowing crossplay is allowed.
        /// </summary>
        Async<bool> LinkWithEpicOnlineServices();
        /// <summary>
        /// Shared for EOS Only: the counterpart of LinkWithEpicOnlineServices. The result tells
        /// whether the logout succeeded.
        /// </summary>
        Async<bool> LogoutFromEpicOnlineServices();
    }
}
