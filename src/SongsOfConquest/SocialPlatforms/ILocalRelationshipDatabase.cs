/*
 * Keeps a local list of user relationships with a MaxCount. For each user it tracks the last known
 * name and the muted and blocked state. Reads are synchronous, while updates are UniTasks that
 * take a cancellation token. It needs async initialization and disposal, and it exposes a settable
 * OnUpdatedDatabase callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Bitwave;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;

namespace SongsOfConquest.SocialPlatforms
{
    public interface ILocalRelationshipDatabase : IAsyncInitializable, IDisposable
    {
        public Action OnUpdatedDatabase { get; set; }
        public IReadOnlyList<UserRelationship> Relationships { get; }

        public int MaxCount { get; }

        /// <summary>
        /// The return type is nullable, so callers must handle the case where a user has no
        /// relationship.
        /// </summary>
        public UserRelationship? GetRelationship(NativeUserID user);
        public string GetLastKnownName(NativeUserID user);
        public bool IsMuted(NativeUserID user);
        public bool IsBlocked(NativeUserID user);

        public UniTask SetLastKnownName(NativeUserID user, string name, CancellationToken cancellationToken = default);

        public UniTask SetMuted(NativeUserID user, bool muted, bool removeIfNotNeeded, CancellationToken cancellationToken = default);
        public UniTask SetBlocked(NativeUserID user, bool blocked, bool removeIfNotNeeded, CancellationToken cancellationToken = default);
    }
}
