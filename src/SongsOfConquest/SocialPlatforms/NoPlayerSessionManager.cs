/*
 * Implements IPlayerSessionManager as a no-op. It reports no session, no session id and no
 * leadership, and every operation finishes immediately without doing anything.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace SongsOfConquest.SocialPlatforms
{
    public class NoPlayerSessionManager : IPlayerSessionManager
    {
        #region  IPlayerSessionManager - Implementation
        public bool IsInSession => false;
        public string CurrentSessionId => null;
        public bool IsLeader => false;

        public UniTask<string> CreatePlayerSession(string connectString, CancellationToken cancellationToken)
        {
            // Completes immediately with a null session id, the default for string, so callers get
            // no session back.
            return new UniTask<string>(default);
        }

        public UniTask<string> JoinPlayerSession(string sessionId, CancellationToken cancellationToken)
        {
            return new UniTask<string>(default);
        }

        /// <summary>
        /// Returns an already completed task, so awaiting callers never wait and the cancellation
        /// token has no effect.
        /// </summary>
        public UniTask SetConnectString(string connectString, CancellationToken cancellationToken)
        {
            return UniTask.CompletedTask;
        }

        public UniTask SetOffNetworkPlayerCount(int offNetworkPlayerCount, CancellationToken cancellationToken)
        {
            return UniTask.CompletedTask;
        }

        public UniTask LeaveSession(string connectString, CancellationToken cancellationToken)
        {
            return UniTask.CompletedTask;
        }

        public UniTask LeaveCurrentSession(CancellationToken cancellationToken)
        {
            return UniTask.CompletedTask;
        }
        #endregion
    }
}
