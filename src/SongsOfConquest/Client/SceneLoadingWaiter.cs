/*
 * Gathers the Asyncs a scene load has to wait for, and completes one loader Async on the first
 * tick when none of them remain. Callbacks passed to Wait run when that loader completes. Each
 * Async's optional loading message is shown until that Async finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennelia.Utilities;

namespace SongsOfConquest.Client
{
    public class SceneLoadingWaiter : ISceneLoadingWaiter, Zenject.ITickable
    {
        public int ActiveAsyncs => _waitObjects.Count;

        private readonly HashSet<Async> _waitObjects = new();
        private readonly Dictionary<Async, string> _loadingMessages = new();

        /// <summary>
        /// Replaced once completed when a new WaitFor arrives, so the new waits form a fresh batch;
        /// Wait attaches callbacks to whichever loader is current.
        /// </summary>
        private Async _loader = new();

        public void Wait(Action callback)
        {
            _loader.Wait(callback);
        }

        public void WaitFor(Async asyncToWaitFor, string loadingMessage = "")
        {
            if (asyncToWaitFor == null)
            {
                throw new InvalidOperationException("Cannot wait for a null async object!");
            }

            if (_loader.IsCompleted)
            {
                // reset the loader if previously finished
                _loader = new Async();
            }
            _waitObjects.Add(asyncToWaitFor);
            if (!String.IsNullOrEmpty(loadingMessage))
            {
                // Dictionary.Add throws if the same Async is registered twice with a message,
                // whereas the HashSet Add above ignores the duplicate.
                _loadingMessages.Add(asyncToWaitFor, loadingMessage);
            }
            asyncToWaitFor.Wait(() =>
            {
                if (_loadingMessages.ContainsKey(asyncToWaitFor))
                {
                    _loadingMessages.Remove(asyncToWaitFor);
                }
                _waitObjects.Remove(asyncToWaitFor);
            }
            );
        }

        public string[] GetLoadingMessages()
        {
            return _loadingMessages.Values.ToArray();
        }

        public void Tick()
        {
            // Completion is checked here rather than in the Async callbacks, so a loader with
            // nothing registered completes on the first tick.
            if (!_loader.IsCompleted && _waitObjects.Count == 0)
            {
                _loader.Complete();
            }
        }
    }
}
