/*
 * Manages a platform player session. A session is created from a connect string or joined by
 * session id, and both calls return a string. Its connect string and off-network player count can
 * then be updated. State is read through IsInSession, CurrentSessionId and IsLeader. Every async
 * call takes a cancellation token that has no default value.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace SongsOfConquest.SocialPlatforms
{
    public interface IPlayerSessionManager
    {
        bool IsInSession { get; }
        string CurrentSessionId { get; }
        bool IsLeader { get; }
        
        UniTask<string> CreatePlayerSession(string connectString, CancellationToken cancellationToken);

        UniTask<string> JoinPlayerSession(string sessionId, CancellationToken cancellationToken);

        UniTask SetConnectString(string connectString, CancellationToken cancellationToken);
        
        UniTask SetOffNetworkPlayerCount(int offNetworkPlayerCount, CancellationToken cancellationToken);

        /// <summary>
        /// Leaves the session that matches connectString. LeaveCurrentSession leaves whatever
        /// session is current.
        /// </summary>
        UniTask LeaveSession(string connectString, CancellationToken cancellationToken);

        UniTask LeaveCurrentSession(CancellationToken cancellationToken);
    }
}
