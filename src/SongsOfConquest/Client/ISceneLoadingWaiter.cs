using System;
using Async=Fennelia.Utilities.Async;

namespace SongsOfConquest.Client
{
    public interface ISceneLoadingWaiter
    {
        /// <summary>
        /// Wait until all loading is complete, then call the callback.
        /// </summary>
        void Wait(Action callback);

        /// <summary>
        /// loadingMessage is shown while the async is pending and feeds GetLoadingMessages.
        /// </summary>
        void WaitFor(Async asyncToWaitFor, string loadingMessage="");

        /// <summary>
        /// Number of asyncs still pending.
        /// </summary>
        int ActiveAsyncs { get; }
        string[] GetLoadingMessages();
    }
}
