/*
 * Runs queued asynchronous entries one at a time in FIFO order. Process starts the head entry,
 * which stays in the queue and counts toward Count until the callback passed to Wait runs. That
 * callback dequeues the entry, clears IsProcessing and calls Process again for the next one.
 * Enqueue does not start work, so callers must call Process.
 */
using System.Collections.Generic;

namespace SongsOfConquest.Common.Utilities
{
    public class ExecutableAsyncQueue<T> : IExecutableAsyncQueue<T> where T : IExecutableAsyncQueueEntry
    {
        private Queue<IExecutableAsyncQueueEntry> _queue;

        public ExecutableAsyncQueue()
        {
            _queue = new Queue<IExecutableAsyncQueueEntry>();
            IsProcessing = false;
        }

        public void Enqueue(IExecutableAsyncQueueEntry entry)
        {
            _queue.Enqueue(entry);
        }
        
        public int Count => _queue.Count;

        public void Process()
        {
            if (!IsProcessing && _queue.Count > 0)
            {
                IExecutableAsyncQueueEntry entry = _queue.Peek();
                IsProcessing = true;
                entry.Execute().Wait(() =>
                {
                    _queue.Dequeue();
                    IsProcessing = false;
                    Process();
                });
            }
        }

        public bool IsProcessing { get; private set; }
    }
}
