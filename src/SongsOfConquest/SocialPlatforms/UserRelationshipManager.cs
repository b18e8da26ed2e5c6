using System;
using System.Collections.Generic;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Pool;
using Zenject;

namespace SongsOfConquest.SocialPlatforms
{
    /// <summary>
    /// <para>An implementation of <see cref="IUserRelationshipManager"/> that interfaces with a network-agnostic <see cref="ISocialManager"/>.</para>
    /// </summary>
    public class UserRelationshipManager : IUserRelationshipManager
    {
        private readonly IPlatformUtility _platformUtility;
        private readonly IPlatformManager _platformManager;
        private readonly ISocialManager _socialManager;
        private readonly ILocalRelationshipDatabase _localRelationships;

        /// <summary>
        /// A user counts as registered exactly when an entry exists here. Most public members throw
        /// InvalidOperationException for users that are not registered.
        /// </summary>
        private readonly Dictionary<NativeUserID, CachedUserPermissions> _userIDToCachedPermissions;
        private readonly CancellationTokenSource _ctsOnDispose;
        /// <summary>
        /// RegisterUser stores the caller's name with the permissions entry, and the decorated
        /// name replaces it at the end of RegisterUser.
        /// </summary>
        private readonly Dictionary<NativeUserID, DecoratedUserName> _userIDToDisplayUserName;

        /// <summary>
        /// Creates a new instance of <see cref="UserRelationshipManager"/>.
        /// </summary>
        /// <param name="socialManager">The social manager to use.</param>
        /// <param name="localRelationships">The local relationships database.</param>
        /// <param name="platformUtility">The platform utilities.</param>
        /// <param name="platformManager">The platform manager.</param>
        public UserRelationshipManager([InjectOptional] ISocialManager socialManager,
            ILocalRelationshipDatabase localRelationships,
            IPlatformUtility platformUtility,
            IPlatformManager platformManager)
        {
            _socialManager = socialManager;
            _localRelationships = localRelationships;
            _platformUtility = platformUtility;
            _platformManager = platformManager;
            _userIDToCachedPermissions = new Dictionary<NativeUserID, CachedUserPermissions>();
            _userIDToDisplayUserName = new Dictionary<NativeUserID, DecoratedUserName>();
            _ctsOnDispose = new CancellationTokenSource();
        }

        public void Dispose()
        {
            _ctsOnDispose.Cancel();
        }

        /// <summary>
        /// Checks if an arbitrary user has been registered.
        /// </summary>
        /// <param name="user">The user to check.</param>
        public bool IsRegistered(NativeUserID user)
        {
            return _userIDToCachedPermissions.ContainsKey(user);
        }

        /// <summary>
        /// Asynchronously registers an arbitrary user ID on the network.
        /// </summary>
        /// <param name="user">The user to register.</param>
        /// <param name="name">
        /// <para>The last known name of the user.</para>
        /// <para>This is cached, but not used unless the this method fails to retrieve the latest name.</para>
        /// <para>This must not be null or an empty string.</para>
        /// </param>
        /// <param name="cancellationToken">A cancellation token used to cancel the registration process.</param>
        /// <returns> A <see cref="UniTask"/> that completes when the registration process is complete.</returns>
        /// <exception cref="ArgumentException">
        /// Thrown when any of the following are true:
        /// <list type="bullet">
        /// <item>The value of <paramref name="user"/> was null or indicates an invalid user ID.</item>
        /// <item>The value of <paramref name="user"/> indicated the primary user.</item>
        /// <item>The value of <paramref name="name"/> was null or an empty string.</item>
        /// </list>
        /// </exception>
        public async UniTask RegisterUser(NativeUserID user, string name, CancellationToken cancellationToken = default)
        {
            // If this user ID is an off-network user ID 0, just don't register the user.
            // This allows for implementations to register non-existent users (say, in a ping queue) without having to explicitly check.
            if (user is OffNetworkUserID offNetworkUserID && !offNetworkUserID.Valid)
                return;

            // Null is checked only after the OffNetworkUserID test, because the pattern match in
            // that test is false for null.
            if (user == null || !user.Valid)
                throw new ArgumentException($"User ID ({user}) was null or invalid.");

            if (user == _platformUtility.PrimaryUserNetworkID)
                throw new ArgumentException("Cannot register the primary user.");

            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Name supplied was null or empty.");

            if (_userIDToCachedPermissions.ContainsKey(user))
            {
                Debug.LogWarning($"User with ID {user} was already registered. Will refresh cached permissions.");
            }

            // The new entry replaces any earlier one before the awaits below. Re-registering
            // therefore starts from fresh permissions, and the user counts as registered while the
            // lookups are still running.
            CachedUserPermissions cachedPermissions = new CachedUserPermissions();
            _userIDToCachedPermissions[user] = cachedPermissions;
            _userIDToDisplayUserName[user] = new DecoratedUserName { OriginalName = name };

            // If this platform is a DRM-free platform, they cannot share with *anyone*.
            if (_platformUtility.CurrentPlatformIsDRMFree)
            {
                cachedPermissions.SetPlatformPermission(UserPermission.ViewProfile, UserPermissionDenyReason.Unknown);

                // If this platform is DRM-free, then they cannot play with a DRM-free version of the game *at all*, with *anyone*.
                if (!_platformUtility.CanPlayWithDRMFreeVersions(user))
                {
                    cachedPermissions.SetPlatformPermission(UserPermission.PlayMultiplayer, UserPermissionDenyReason.TargetRequiresDRM);
                }
            }

            // Wait for the local relationships database to be initialized so we can use it to check mute and block statuses.
            await UniTask.WaitUntil(() => _localRelationships.Initialized, PlayerLoopTiming.Update, cancellationToken);

            // Load the mute and block list from the local relationship database.
            // Because these are reported as ViewProfile, we need to double up on the checks.
            bool isMuted = _localRelationships.IsMuted(user);
            // Mute and block flags come from the local database and are applied separately from
            // platform and social-manager denials.
            bool isBlocked = _localRelationships.IsBlocked(user);
            cachedPermissions.RefreshRelationshipPermissions(isMuted, isBlocked);

            // Make sure we have a valid social manager.
            if (_socialManager != null && _socialManager.SignedInUser != null)
            {
                // Query permissions.
                if (_socialManager.SupportsFeature(SocialManagerFeature.CheckPermissions))
                {
                    using (CollectionPool<List<UserPermissionResult>, UserPermissionResult>.Get(out List<UserPermissionResult> permissions))
                    {
                        await _socialManager.GetPermissions(user, permissions, cancellationToken);

                        foreach (UserPermissionResult permission in permissions)
                        {
                            UserPermissionDenyReason reason = ConvertDenyReason(permission.DenyReason);
                            // Only denials are recorded. A "None" result never clears a denial set
                            // earlier in this method.
                            if (reason != UserPermissionDenyReason.None)
                                cachedPermissions.SetSocialManagerPermission(permission.Permission, reason);
                        }
                    }
                }

                // Owner block lists are restricted on Steam. We can query for the list, and extrapolate from there.
                if (_socialManager.SupportsFeature(SocialManagerFeature.GetBlockList))
                {
                    using (CollectionPool<List<NativeUserID>, NativeUserID>.Get(out List<NativeUserID> blockedUsers))
                    {
                        await _socialManager.GetBlockList(blockedUsers, cancellationToken);
                        if (blockedUsers.Contains(user))
                        {
                            // The block list is reported as a multiplayer restriction, not as a
                            // profile-view restriction.
                            cachedPermissions.SetSocialManagerPermission(UserPermission.PlayMultiplayer, UserPermissionDenyReason.BlockListRestrictsTarget);
                        }
                    }
                }
            }

            // Update name, if possible.
            // We only do this on the same platform, because we almost always have a PlayerData to play with.
            if (_socialManager != null
                && _socialManager.SignedInUser != null
                && _socialManager.SupportsFeature(SocialManagerFeature.GetName)
                && _platformUtility.IsIDForCurrentPlatform(user))
            {
                name = await _socialManager.GetName(user, cancellationToken);
            }

            // This uses either the fetched name or the caller's name. If the user is unregistered
            // during the awaits, this line adds a name entry back without permissions.
            _userIDToDisplayUserName[user] = await _platformUtility.GetDecoratedUserName(user, name, cancellationToken);
        }

        /// <summary>
        /// Unregisters a user.
        /// </summary>
        /// <param name="user">The user to remove.</param>
        /// <exception cref="ArgumentNullException">Thrown if the given user was null.</exception>
        public void UnregisterUser(NativeUserID user)
        {
            if (user == null)
                throw new ArgumentNullException(nameof(user));

            _userIDToCachedPermissions.Remove(user);
            _userIDToDisplayUserName.Remove(user);
        }

        /// <summary>
        /// Unregisters all users.
        /// </summary>
        public void UnregisterAll()
        {
            _userIDToCachedPermissions.Clear();
            _userIDToDisplayUserName.Clear();
        }

        /// <summary>
        /// Reports a user as "Recently Played".
        /// </summary>
        /// <param name="users">The users to report.</param>
        public void ReportAsRecentlyPlayed(IEnumerable<NativeUserID> users)
        {
            if (users == null)
                throw new ArgumentNullException(nameof(users));
        }

        /// <summary>
        /// <para>Checks if the primary user is explicitly allowed to invite another user with their currently active game.</para>
        /// <para>The cached permissions must be up to date.</para>
        /// </summary>
        /// <param name="targetUser">The user to query permissions for.</param>
        /// <param name="permission">The permission being checked.</param>
        /// <param name="reason">The reason the user has this status.</param>
        public bool HasPermission(NativeUserID targetUser, UserPermission permission, out UserPermissionDenyReason reason)
        {
            if (targetUser == null)
                throw new ArgumentNullException(nameof(targetUser));

            if (targetUser == _platformUtility.PrimaryUserNetworkID)
                throw new ArgumentException("Cannot check permissions against the primary user themselves.");

            // Invite is a special case - it is acceptable if a user is accepting an invite from a non-DRM-free platform for an off-network user ID.
            if (targetUser is OffNetworkUserID offNetworkUserID && !offNetworkUserID.Valid)
            {
                // If the local user cannot play with DRM-free users, then they will not be able to play with anyone.
                if (!_platformUtility.CanPlayWithDRMFreeVersions())
                {
                    // When the target is an invalid off-network ID, the cached permissions are
                    // bypassed entirely; the result depends only on the local user's DRM-free
                    // compatibility.
                    reason = UserPermissionDenyReason.TargetIsDRMFree;
                    return false;
                }

                // If the local user can play with DRM-free users, then they will be able to play with everyone *except* drm-free users.
                // For this method, we will not let them have view-profile privileges.
                if (permission == UserPermission.ViewProfile)
                {
                    reason = UserPermissionDenyReason.TargetIsDRMFree;
                    return false;
                }

                reason = UserPermissionDenyReason.None;
                return true;
            }

            CachedUserPermissions cache = GetPermissionsOrThrow(targetUser);
            reason = cache.GetDenyReason(permission);
            return reason == UserPermissionDenyReason.None;
        }

        /// <summary>
        /// Returns true if a user has been muted.
        /// </summary>
        /// <param name="user">The user to query.</param>
        public bool IsMutedLocally(NativeUserID user)
        {
            if (user == null)
                throw new ArgumentNullException(nameof(user));

            // We will let users mute fake users, since the Mute list is managed... well, locally.
            if (user is OffNetworkUserID offNetworkUserID && !offNetworkUserID.Valid)
                return false;

            // Called only for its throw, so that querying an unregistered user fails the same way
            // as the other queries.
            GetPermissionsOrThrow(user);
            return _localRelationships.IsMuted(user);
        }

        /// <summary>
        /// Returns true if a user has been explicitly blocked.
        /// </summary>
        /// <param name="user">The user to query.</param>
        public bool IsBlockedLocally(NativeUserID user)
        {
            if (user == null)
                throw new ArgumentNullException(nameof(user));

            // We will let users block fake users, since the Block list is managed... well, locally.
            if (user is OffNetworkUserID offNetworkUserID && !offNetworkUserID.Valid)
                return false;

            GetPermissionsOrThrow(user);
            return _localRelationships.IsBlocked(user);
        }

        /// <summary>
        /// Gets the name of an arbitrary user.
        /// </summary>
        /// <param name="networkID">The ID of the user to query.</param>
        /// <returns>
        /// <para>The name of the user.</para>
        /// <para>This may be null.</para>
        /// </returns>
        /// <exception cref="ArgumentNullException">Thrown if the given user ID is null.</exception>
        /// <exception cref="InvalidOperationException">Thrown if the user wasn't registered.</exception>
        public DecoratedUserName GetDisplayUserName(NativeUserID networkID)
        {
            if (networkID == null)
                throw new ArgumentNullException(nameof(networkID));

            // The primary user is never registered, so a name is built from the platform's primary
            // user when none has been set.
            if (networkID == _platformUtility.PrimaryUserNetworkID)
                return _userIDToDisplayUserName.TryGetValue(networkID, out DecoratedUserName name) ? name : new DecoratedUserName
                {
                    PlatformIcon = _platformUtility.CurrentPlatformIcon,
                    OriginalName = _platformManager.PrimaryUser.Name,
                    FilteredName = _platformManager.PrimaryUser.Name
                };

            GetPermissionsOrThrow(networkID);
            return _userIDToDisplayUserName[networkID];
        }

        /// <summary>
        /// Sets the name of a user.
        /// </summary>
        /// <param name="networkID">The ID of the user.</param>
        /// <param name="name">
        /// <para>The name to set.</para>
        /// <para>This cannot be null.</para>
        /// <para>This cannot be empty.</para>
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown if the ID of the user was null.</exception>
        /// <exception cref="InvalidOperationException">Thrown if the user had not been registered.</exception>
        public void SetDisplayUserName(NativeUserID networkID, DecoratedUserName name)
        {
            if (networkID == null)
                throw new ArgumentNullException(nameof(networkID));

            // The primary user may have a name set without being registered; all other users must
            // be registered first.
            if (networkID != _platformUtility.PrimaryUserNetworkID)
                GetPermissionsOrThrow(networkID);

            _userIDToDisplayUserName[networkID] = name;
        }

        /// <summary>
        /// Returns true if an action can be performed on an arbitrary user.
        /// </summary>
        /// <param name="action">The action being checked.</param>
        /// <param name="targetUser">The user to check.</param>
        public bool CanPerformAction(UserRelationshipManagerAction action, NativeUserID targetUser)
        {
            if (targetUser == null)
                throw new ArgumentNullException(nameof(targetUser));

            if (targetUser is OffNetworkUserID offNetworkUserID && !offNetworkUserID.Valid)
                return false;

            // Verify that we can perform *anything* through the social manager, and that the target user is playing on the same social backend.
            bool conditionSocialManager = _socialManager != null
                                          && _socialManager.SignedInUser != null
                                          && _socialManager.SupportsFeature(SocialManagerFeature.ViewProfile)
                                          && _platformUtility.IsIDForCurrentPlatform(targetUser);

            // If this is referring to the primary user, then many simple actions will be disallowed.
            if (targetUser == _platformUtility.PrimaryUserNetworkID)
            {
                // Only viewing one's own profile is allowed, and only through the social manager
                // on the same platform.
                return action == UserRelationshipManagerAction.ViewProfile && conditionSocialManager;
            }

            CachedUserPermissions cachedPermissions = GetPermissionsOrThrow(targetUser);

            switch (action)
            {
                case UserRelationshipManagerAction.MuteLocally:
                    return true;
                case UserRelationshipManagerAction.BlockLocally:
                    return true;
                case UserRelationshipManagerAction.Report:
                    return true;
                case UserRelationshipManagerAction.ViewProfile:
                    // This combines two checks: whether the social manager can show profiles for
                    // this platform, and whether any cached denial (platform, social manager, mute
                    // or block) applies.
                    return conditionSocialManager && cachedPermissions.GetDenyReason(UserPermission.ViewProfile) == UserPermissionDenyReason.None;
                default:
                    throw new ArgumentOutOfRangeException(nameof(action), action, null);
            }
        }

        /// <summary>
        /// Sets if a user is muted locally.
        /// </summary>
        /// <param name="targetUser">The user to set.</param>
        /// <param name="muted">If true, this user will be muted. If false, this user will be unmuted.</param>
        public void SetMutedLocally(NativeUserID targetUser, bool muted)
        {
            CheckCanPerformActionOrThrow(UserRelationshipManagerAction.MuteLocally, targetUser);
            CachedUserPermissions cachedPermissions = GetPermissionsOrThrow(targetUser);

            // Make sure the local relationship database knows the name of this user.
            string name = _userIDToDisplayUserName[targetUser].OriginalName;

            // Update the cache.
            bool currentlyBlocked = _localRelationships.IsBlocked(targetUser);
            // The in-memory permissions update immediately, before the database write. A query
            // that comes straight after therefore sees the new state even while the save is still
            // pending.
            cachedPermissions.RefreshRelationshipPermissions(muted, currentlyBlocked);

            // Update the local database.
            SetMuted(_ctsOnDispose.Token).Forget();
            return;

            async UniTask SetMuted(CancellationToken cancellationToken)
            {
                // The name is stored first, using false for removal, so that an entry always
                // exists and has a name before its flag changes.
                await _localRelationships.SetLastKnownName(targetUser, name, cancellationToken);
                // Passing true for removal drops the entry when both the mute and block flags are
                // false afterwards.
                await _localRelationships.SetMuted(targetUser, muted, true, cancellationToken);
            }
        }

        /// <summary>
        /// Sets if a user is blocked locally.
        /// </summary>
        /// <param name="targetUser">The user to set.</param>
        /// <param name="blocked">If true, this user will be blocked. If false, this user will be unblocked.</param>
        public void SetBlockedLocally(NativeUserID targetUser, bool blocked)
        {
            CheckCanPerformActionOrThrow(UserRelationshipManagerAction.BlockLocally, targetUser);
            CachedUserPermissions cachedPermissions = GetPermissionsOrThrow(targetUser);

            // Make sure the local relationship database knows the name of this user.
            string name = _userIDToDisplayUserName[targetUser].OriginalName;

            // Disable views if this user is being blocked.
            bool currentlyMuted = _localRelationships.IsMuted(targetUser);
            cachedPermissions.RefreshRelationshipPermissions(currentlyMuted, blocked);

            // Update the local database.
            SetBlocked(_ctsOnDispose.Token).Forget();
            return;

            async UniTask SetBlocked(CancellationToken cancellationToken)
            {
                await _localRelationships.SetLastKnownName(targetUser, name, cancellationToken);
                await _localRelationships.SetBlocked(targetUser, blocked, true, cancellationToken);
            }
        }

        /// <summary>
        /// Attempts to view the profile of a user.
        /// </summary>
        /// <param name="targetUser">The user to show.</param>
        /// <param name="cancellationToken">A cancellation token for the operation.</param>
        /// <returns>A <see cref="UniTask"/> that completes once the action is finished.</returns>
        /// <remarks>This action may not be instantaneous.</remarks>
        public UniTask ViewProfile(NativeUserID targetUser, CancellationToken cancellationToken = default)
        {
            CheckCanPerformActionOrThrow(UserRelationshipManagerAction.ViewProfile, targetUser);
            // _socialManager is not null here because CanPerformAction required it for
            // ViewProfile.
            return _socialManager.ViewProfile(targetUser, cancellationToken);
        }

        /// <summary>
        /// Throws an <see cref="InvalidOperationException"/> if an action cannot be performed on the given target user.
        /// </summary>
        /// <param name="action">The action to check for.</param>
        /// <param name="user">The user to check.</param>
        /// <exception cref="InvalidOperationException">
        /// <para>Thrown if the action cannot be performed on the user.</para>
        /// <para>If thrown, this usually indicates that <see cref="CanPerformAction"/> was not called prior.</para>
        /// </exception>
        private void CheckCanPerformActionOrThrow(UserRelationshipManagerAction action, NativeUserID user)
        {
            if (!CanPerformAction(action, user))
                throw new InvalidOperationException($"Cannot perform action {action} on user with ID {user}." +
                                                    " Did you forget to call CanPerformAction?");
        }

        /// <summary>
        /// Returns the <see cref="CachedUserPermissions"/> for a user, or throws an <see cref="InvalidOperationException"/>
        /// if the user was not registered.
        /// </summary>
        /// <param name="user">The user to query.</param>
        /// <returns>The cached user permissions.</returns>
        /// <exception cref="InvalidOperationException">Thrown if the given user had not been registered.</exception>
        private CachedUserPermissions GetPermissionsOrThrow(NativeUserID user)
        {
            // The user must already be registered.
            if (!_userIDToCachedPermissions.TryGetValue(user, out CachedUserPermissions cachedPermissions))
                throw new InvalidOperationException($"User with ID {user} was not registered.");

            return cachedPermissions;
        }

        /// <summary>
        /// Converts the given <see cref="Bitwave.Platform.UserPermissionDenyReason"/> to a <see cref="UserPermissionDenyReason"/>.
        /// </summary>
        /// <param name="denyReason">The reason to convert.</param>
        private UserPermissionDenyReason ConvertDenyReason(Bitwave.Platform.UserPermissionDenyReason denyReason)
        {
            switch (denyReason)
            {
                case Bitwave.Platform.UserPermissionDenyReason.None:
                    return UserPermissionDenyReason.None;
                case Bitwave.Platform.UserPermissionDenyReason.Unknown:
                    return UserPermissionDenyReason.Unknown;
                case Bitwave.Platform.UserPermissionDenyReason.MuteListRestrictsTarget:
                    return UserPermissionDenyReason.MuteListRestrictsTarget;
                case Bitwave.Platform.UserPermissionDenyReason.BlockListRestrictsTarget:
                    return UserPermissionDenyReason.BlockListRestrictsTarget;
                default:
                    // New platform deny reasons must be mapped here, or RegisterUser will throw
                    // while reading permissions.
                    throw new ArgumentOutOfRangeException(nameof(denyReason), denyReason, null);
            }
        }
    }
}
