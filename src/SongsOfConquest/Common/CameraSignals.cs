/*
 * Forwards camera requests to subscribers of its three Action properties, and turns a move request
 * into an awaitable Async. A move hands back one pending Async until SignalPositionReached
 * completes and clears it. Snap and fade requests are forwarded without waiting.
 */
using System;
using Fennelia.Utilities;
using SongsOfConquest.Client;
using SongsOfConquest.Client.UI;
using UnityEngine;

namespace SongsOfConquest.Common
{
    public class CameraSignals : ICameraSignals, ICameraSignalsInternal
    {
        private Async _positionReachedAsync;
        
        public Action <Vector3, bool> OnMoveToPosition { get; set; }
        public Action <Vector3> OnSnapToPosition { get; set; }
        public Action <FadeDirection, float, string> OnFadeToBlack { get; set; }

        public void SignalPositionReached()
        {
            _positionReachedAsync?.Complete();
            _positionReachedAsync = null;
        }
        
        public Async MoveToPosition(Vector3 position, bool forced)
        {
            OnMoveToPosition?.Invoke(position, forced);
            // Reuses the pending Async, so two moves issued before arrival both complete on the
            // next signal.
            return _positionReachedAsync ?? (_positionReachedAsync = new Async());
        }

        public void SnapToPosition(Vector3 position)
        {
            OnSnapToPosition?.Invoke(position);
        }

        public void FadeToBlack(FadeDirection direction, float duration, string cameraIdentifier)
        {
            OnFadeToBlack?.Invoke(direction, duration, cameraIdentifier);
        }
    }
}
