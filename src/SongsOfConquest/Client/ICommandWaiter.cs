using Fennelia.Utilities;
using System;
using System.Collections.Generic;

namespace SongsOfConquest.Client
{
    public interface ICommandWaiter
    {
        /// <summary>
        /// Set the system to wait for this async to complete before playing queued commands.
        /// </summary>
        void Wait(Async asyncToWaitFor, string debugIdentifier, float maxDuration = float.MaxValue);

        /// <summary>
        /// Set the system to wait for a given time before playing queued commands.
        /// </summary>
        void Wait(float delay);

        /// <summary>
        /// Set the system to wait for a given time before playing queued commands.
        /// If the delay has already been scheduled by another command, the length of this delay will NOT be added and we will just use any active/scheduled delay.
        /// </summary>
        void WaitForType(float delay, Type type);

        /// <summary>
        /// Debug identifiers of the Commands that are causing the CommandWaiter to be waiting, if it is waiting.
        /// </summary>
        IEnumerable<string> WaitDebugIdentifiers { get; }

        /// <summary>
        /// True while an async or delay is holding back the queued commands.
        /// </summary>
        bool IsWaiting { get; }

        System.Action OnBeginWait { get; set; }
        /// <summary>
        /// Raised once nothing is left to wait for.
        /// </summary>
        System.Action OnWaitQueueEmpty { get; set; }
    }
}
