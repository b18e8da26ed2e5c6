/*
 * Each entry produces an Async from Execute. A queue accepts entries, reports its Count, runs the
 * entries through Process, and exposes IsProcessing while it works.
 */
using Fennelia.Utilities;

namespace SongsOfConquest.Common.Utilities
{
    public interface IExecutableAsyncQueueEntry
    {
        /// <summary>
        /// Async comes from Fennelia.Utilities.
        /// </summary>
        Async Execute();
    }
    
    public interface IExecutableAsyncQueue<T> where T : IExecutableAsyncQueueEntry
    {
        void Enqueue(IExecutableAsyncQueueEntry entry);
        int Count { get; }
        void Process();
        bool IsProcessing { get; }
    }
    
}
