/*
 * Requests a platform privilege, optionally allowing UI, and returns the outcome as a bool.
 * OnPrivilegesChanged is an event.
 */
using System;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;

namespace SongsOfConquest.SocialPlatforms
{
    public interface IUserPrivilegeManager
    {
        public event Action OnPrivilegesChanged;


        public UniTask<bool> RequestPrivilege(UserPrivilege privilege, bool allowUI, CancellationToken cancellationToken = default);
    }
}
