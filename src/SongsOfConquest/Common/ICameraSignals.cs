/*
 * Splits camera requests into two sides: ICameraSignals takes move, snap and fade requests, and
 * ICameraSignalsInternal exposes matching callbacks plus SignalPositionReached. The parameter
 * lists line up: Vector3 and bool for moves, Vector3 for snaps, and FadeDirection, float and
 * string for fades. MoveToPosition returns Async while its callback returns nothing.
 */
#region

using System;
using SongsOfConquest.Common;
using SongsOfConquest.Client.UI;
using Fennelia.Utilities;
using UnityEngine;

#endregion

namespace SongsOfConquest.Common
{
    public interface ICameraSignals
    {
        Async MoveToPosition(Vector3 position, bool forced);
    
        void SnapToPosition(
            Vector3 position);

        void FadeToBlack(
            FadeDirection direction,
            float duration,
            string cameraIdentifier);
    }
    
    public interface ICameraSignalsInternal
    {
        Action<Vector3, bool> OnMoveToPosition { get; set; }

        Action<Vector3> OnSnapToPosition { get; set; }
        void SignalPositionReached();
 
        Action<FadeDirection, float, string> OnFadeToBlack { get; set; }
    }
}
