/*
 * Holds back processing of queued client commands while any wait is active. Wait ties a waiter to
 * an Async and gives it a countdown, and the waiter leaves the set when the Async completes or the
 * countdown runs out. OnBeginWait fires when the set goes from empty to non-empty, and
 * OnWaitQueueEmpty fires when it goes back to empty. Each Tick first ages the waiters. Then, only
 * while none remain, it peeks at the command queue: a response whose type has delays from
 * WaitForType turns those delays into timed waits, and any other response is handed to
 * ProcessQueue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennelia.Networking.Commands;
using Fennelia.Utilities;
using UnityEngine;

namespace SongsOfConquest.Client
{
    public class CommandWaiter : ICommandWaiter, Zenject.ITickable
    {
        /// <summary>
        /// True from the first Wait until every waiter has either completed or timed out.
        /// </summary>
        public bool IsWaiting => _waitObjects.Count > 0;

        public IEnumerable<string> WaitDebugIdentifiers => _waitObjects.Select(x => x.DebugIdentifier);

        public Action OnBeginWait { get; set; }
        public Action OnWaitQueueEmpty { get; set; }

        /// <summary>
        /// Waiter is a class with no equality override, so two waits with the same debug identifier
        /// are separate entries.
        /// </summary>
        private readonly HashSet<Waiter> _waitObjects = new();
        /// <summary>
        /// A list, so the same type can be registered more than once, and each registration becomes
        /// its own timed wait.
        /// </summary>
        private readonly List<TypeDelay> _typeSpecificWaitObjects = new();

        private readonly ClientCommandProcessor _commandProcessor;
        private readonly IAsyncTaskProcessor _taskProcessor;
        private readonly ITime _time;

        public CommandWaiter(ClientCommandProcessor commandProcessor, IAsyncTaskProcessor taskProcessor, ITime time)
        {
            _commandProcessor = commandProcessor ?? throw new ArgumentNullException(nameof(commandProcessor));
            _taskProcessor = taskProcessor;
            _time = time;
        }

        /// <summary>
        /// Timeouts run first, so a waiter that expires this frame can unblock the queue in the
        /// same tick.
        /// </summary>
        public void Tick()
        {
            ProcessWaiters();
            ProcessTypeWaiterQueue();
        }

        /// <summary>
        /// Example: maxDuration 2 with 0.5 s frames counts down 1.5, 1.0, 0.5, 0.0 and then -0.5,
        /// so the waiter is dropped on the fifth tick, since zero itself is not below zero.
        /// </summary>
        public void Wait(Async asyncToWaitFor, string debugIdentifier, float maxDuration = float.MaxValue)
        {
            if (asyncToWaitFor == null)
            {
                throw new ArgumentNullException(nameof(asyncToWaitFor));
            }
            var waiter = new Waiter
            {
                DebugIdentifier = debugIdentifier,
                Countdown = maxDuration,
            };
            // Read before the Add, so OnBeginWait fires only on the change from no waiters to one.
            var shouldBegin = _waitObjects.Count == 0;
            _waitObjects.Add(waiter);
            if (shouldBegin)
            {
                OnBeginWait.SafeInvoke();
            }
            // The callback captures this waiter instance, so completion removes only this wait.
            asyncToWaitFor.Wait(() =>
            {
                // A waiter that already timed out was removed, and the empty set reported, then.
                if (_waitObjects.Remove(waiter) && _waitObjects.Count == 0)
                {
                    OnWaitQueueEmpty.SafeInvoke();
                }
            });
        }

        /// <summary>
        /// Implements an async wait.
        /// </summary>
        /// <param name="delay">The amount of time to wait in seconds.</param>
        public void Wait(float delay)
        {
            if (_waitObjects.Count == 0)
            {
                OnBeginWait.SafeInvoke();
            }
            // The delay is measured against _time and keeps the default maximum duration, so only
            // the delay finishing ends it.
            var waiter = _taskProcessor.Delay(delay, _time);
            Wait(waiter, "wait-delay - " + GetType().Name);
        }

        /// <summary>
        /// Stores a delay that takes effect when a queued response whose exact runtime type equals
        /// this type is next to be processed; derived types do not match.
        /// </summary>
        public void WaitForType(float delay, Type type)
        {
            if (_waitObjects.Count == 0)
            {
                OnBeginWait.SafeInvoke();
            }

            var delayResponse = new TypeDelay()
            {
                ResponseType = type,
                Delay = delay
            };
            _typeSpecificWaitObjects.Add(delayResponse);
        }

        private void ProcessWaiters()
        {
            if (_waitObjects.Count == 0)
            {
                return;
            }

            // Iterates over a snapshot because waiters are removed from the HashSet inside the
            // loop.
            foreach (var waiter in _waitObjects.ToArray())
            {
                waiter.Countdown -= _time.DeltaTime;
                if (waiter.Countdown < 0)
                {
                    Debug.LogWarning($"Removing command waiter {waiter.DebugIdentifier} because it has exceeded its maximum duration");
                    _waitObjects.Remove(waiter);
                    // Only the removal that empties the set passes this check, so the event fires
                    // at most once per tick here.
                    if (_waitObjects.Count == 0)
                    {
                        OnWaitQueueEmpty.SafeInvoke();
                    }
                }
            }
        }

        private void ProcessTypeWaiterQueue()
        {
            // check to see if any response in the queue are type specifics
            while (_waitObjects.Count == 0 && _commandProcessor.TryPeekQueue(out var response))
            {
                // Each pass either adds waiters, which ends the loop, or processes the queue.
                // Example: the head is of type T with delays 0.5 and 1 registered, so two waiters
                // are added and both registrations are dropped; once both finish, T is peeked
                // again, finds no registration and is processed.
                var queuedType = response.GetType();
                var delays = _typeSpecificWaitObjects.Where(x => x.ResponseType == queuedType);
                foreach (var delayResponse in delays)
                {
                    var waiter = _taskProcessor.Delay(delayResponse.Delay, _time);
                    Wait(waiter, "task-delay - " + GetType().Name);
                }
                // Must follow the foreach, because delays is a lazy query over this list.
                var foundRemovedAny = _typeSpecificWaitObjects.RemoveAll(x => x.ResponseType == queuedType) != 0;
                if (!foundRemovedAny)
                {
                    _commandProcessor.ProcessQueue();
                }
            }
        }

        /// <summary>
        /// Mutable, so ProcessWaiters can lower Countdown in place.
        /// </summary>
        class Waiter
        {
            public string DebugIdentifier;
            public float Countdown;
        }

        struct TypeDelay
        {
            /// <summary>
            /// Compared by equality with the queued response's GetType().
            /// </summary>
            public Type ResponseType;
            public float Delay;
        }
    }
}
