/*
 * Caches why each user permission is denied, kept apart by source: the platform, the social
 * manager, and the relationship (mute or block) with a target user. Each source has its own array
 * with one slot per permission, indexed by the permission's integer value. A slot holding the enum
 * default means that source has no denial recorded. GetDenyReason merges the three sources in a
 * fixed priority order. Relationship slots are rebuilt as a whole on each refresh, while the other
 * two are overwritten one permission at a time.
 */
using Bitwave;
using Bitwave.Platform;
using Fennelia.Utilities;

namespace SongsOfConquest.SocialPlatforms
{
    internal class CachedUserPermissions
    {
        /// <summary>
        /// Array length is the permission count, so each permission's integer value must be below
        /// that count or indexing throws.
        /// </summary>
        private readonly UserPermissionDenyReason[] _platformPermissionToDenyReason = new UserPermissionDenyReason[EnumUtility<UserPermission>.Count];
        private readonly UserPermissionDenyReason[] _socialManagerPermissionToDenyReason = new UserPermissionDenyReason[EnumUtility<UserPermission>.Count];
        private readonly UserPermissionDenyReason[] _relationshipPermissionToDenyReason = new UserPermissionDenyReason[EnumUtility<UserPermission>.Count];

        public UserPermissionDenyReason GetDenyReason(UserPermission permission)
        {
            // The social manager reason wins, then the platform reason, then the relationship
            // reason; the first non-default one is returned, and default means no denial.
            var reason = _socialManagerPermissionToDenyReason[(int)permission];
            if (reason == default)
            {
                reason = _platformPermissionToDenyReason[(int)permission];
            }
            if (reason == default)
            {
                reason = _relationshipPermissionToDenyReason[(int)permission];
            }
            return reason;
        }

        public void SetPlatformPermission(UserPermission permission, UserPermissionDenyReason denyReason)
        {
            _platformPermissionToDenyReason[(int)permission] = denyReason;
        }

        public void SetSocialManagerPermission(UserPermission permission, UserPermissionDenyReason denyReason)
        {
            _socialManagerPermissionToDenyReason[(int)permission] = denyReason;
        }

        /// <summary>
        /// Clears the earlier relationship reasons, so a denial goes with an unmute or unblock.
        /// </summary>
        public void RefreshRelationshipPermissions(bool muted, bool blocked)
        {
            System.Array.Clear(_relationshipPermissionToDenyReason, 0, _relationshipPermissionToDenyReason.Length);
            if (muted)
            {
                SetRelationshipPermission(UserPermission.Speaking, UserPermissionDenyReason.MuteListRestrictsTarget);
            }

            if (blocked)
            {
                // Blocking is written after muting, so when both flags are true Speaking ends up
                // with BlockListRestrictsTarget.
                SetRelationshipPermission(UserPermission.ShowOnlineStatus, UserPermissionDenyReason.BlockListRestrictsTarget);
                SetRelationshipPermission(UserPermission.PlayOnline, UserPermissionDenyReason.BlockListRestrictsTarget);
                SetRelationshipPermission(UserPermission.Speaking, UserPermissionDenyReason.BlockListRestrictsTarget);
            }
        }

        private void SetRelationshipPermission(UserPermission permission, UserPermissionDenyReason denyReason)
        {
            _relationshipPermissionToDenyReason[(int)permission] = denyReason;
        }
    }
}
