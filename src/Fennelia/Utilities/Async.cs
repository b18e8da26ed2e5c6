using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Fennelia.Utilities
{
    /// <summary>
    /// A completion that happens once. Callbacks passed to Wait run in the order they were added
    /// when Complete is called, or at once if it has already been called. A second Complete is
    /// ignored. Compared by reference, so it can be used as a dictionary key.
    /// </summary>
    public class Async
    {
        private List<Action> _callbacks;

        public bool IsCompleted { get; private set; }

        public static Async MakePrecompleted()
        {
            var async = new Async();
            async.Complete();
            return async;
        }

        public static Async<T> MakePrecompleted<T>(T result)
        {
            return Async<T>.MakePrecompleted(result);
        }

        /// <summary>
        /// Runs the callback once every given async has completed, at once if the list is empty.
        /// </summary>
        public static void WaitMultiple(List<Async> asyncs, Action callback)
        {
            var remaining = asyncs.Count;
            if (remaining == 0)
            {
                callback();
                return;
            }

            foreach (var async in asyncs.ToArray())
            {
                async.Wait(() =>
                {
                    remaining--;
                    if (remaining == 0)
                    {
                        callback();
                    }
                });
            }
        }

        /// <summary>
        /// Completes with the task's result. A task that fails leaves the async incomplete and its
        /// exception goes to UniTask's unobserved exception handler.
        /// </summary>
        public static Async<T> FromUniTask<T>(UniTask<T> task)
        {
            var async = new Async<T>();
            CompleteFrom(task, async).Forget();
            return async;
        }

        public static Async<T> FromUniTask<T>(Func<UniTask<T>> taskFactory)
        {
            return FromUniTask(taskFactory());
        }

        private static async UniTaskVoid CompleteFrom<T>(UniTask<T> task, Async<T> async)
        {
            async.Complete(await task);
        }

        public void Complete()
        {
            if (IsCompleted)
            {
                return;
            }

            IsCompleted = true;
            var callbacks = _callbacks;
            _callbacks = null;
            if (callbacks == null)
            {
                return;
            }

            foreach (var callback in callbacks)
            {
                callback();
            }
        }

        public void Wait(Action callback)
        {
            if (IsCompleted)
            {
                callback();
                return;
            }

            (_callbacks ??= new List<Action>()).Add(callback);
        }
    }

    /// <summary>
    /// An async that carries a result, set by the first Complete.
    /// </summary>
    public class Async<T> : Async
    {
        public T Result { get; private set; }

        public static Async<T> MakePrecompleted(T result)
        {
            var async = new Async<T>();
            async.Complete(result);
            return async;
        }

        public void Complete(T result)
        {
            if (IsCompleted)
            {
                return;
            }

            Result = result;
            Complete();
        }

        public void Wait(Action<T> callback)
        {
            Wait(() => callback(Result));
        }

        /// <summary>
        /// Returns an async that completes with the same result after the callback has run.
        /// </summary>
        public Async<T> Then(Action<T> callback)
        {
            var next = new Async<T>();
            Wait(result =>
            {
                callback(result);
                next.Complete(result);
            });
            return next;
        }

        /// <summary>
        /// Checks for completion at the given player loop timing until it happens or the token is
        /// cancelled.
        /// </summary>
        public async UniTask<T> ToUniTask(PlayerLoopTiming timing, CancellationToken cancellationToken)
        {
            if (!IsCompleted)
            {
                await UniTask.WaitUntil(() => IsCompleted, timing, cancellationToken);
            }

            return Result;
        }
    }
}
