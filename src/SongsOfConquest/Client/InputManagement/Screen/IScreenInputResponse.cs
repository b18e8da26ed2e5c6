using System;
using UnityEngine;

namespace SongsOfConquest.Client.InputManagement.Screen
{
    public interface IScreenInputResponse
    {
        Action OnStart { get; set; }

        Action OnClick { get; set; }

        Action OnDrag { get; set; }

        Action OnPan { get; set; }
        
        Action OnHold { get; set; }

        Action OnEnd { get; set; }

        /// <summary>
        /// Is this input currently active (i.e. held down).
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Is this input currently active and panning (moving after being held).
        /// </summary>
        bool IsPanning { get; }
        
        /// <summary>
        /// Is this input currently active and holding.
        /// </summary>
        bool IsHolding { get; }

        /// <summary>
        /// Current screen-space position of the input.
        /// </summary>
        Vector2 Position { get; }
        
        /// <summary>
        /// The change in position from the last frame.
        /// </summary>
        Vector2 Delta { get; }

        /// <summary>
        /// Is this is input currently over a UI object? This works even if not active.
        /// </summary>
        bool IsOverUI { get; }

        /// <summary>
        /// Is this is input currently over the game window? This works even if not active.
        /// </summary>
        bool IsOverGameWindow { get; }

        /// <summary>
        /// Did this input start this frame over a UI object?
        /// </summary>
        bool WasActivatedOverUI { get; }
        
        /// <summary>
        /// Did this input start at this screen-space position this frame (i.e. was not active previous frame).
        /// </summary>
        bool BecameActiveThisFrame { get; }

        /// <summary>
        /// Did this input end this frame (i.e. becomes inactive this frame).
        /// </summary>
        bool BecameInactiveThisFrame { get; }

        /// <summary>
        /// Returns the highest instance of type T in the hit list, which corresponds to the top-level UI object.
        /// </summary>
        T GetInstanceBelow<T>();

        /// <summary>
        /// Returns all instances of type T in the hit list, ordered from top to bottom.
        /// </summary>
        T[] GetInstancesBelow<T>();
    }

    internal static class ScreenInputConstants
    {
        /// <summary>
        /// Seconds the input must stay down before it counts as a hold.
        /// </summary>
        public const float HOLD_DELAY = 0.33f;
        /// <summary>
        /// Distances are screen-space pixels; a move of 5 or more starts a pan.
        /// </summary>
        public const float MIN_DIST_FOR_PAN = 5f;
        /// <summary>
        /// Squared forms allow comparisons without a square root, for example 5 becomes 25 and 48
        /// becomes 2304.
        /// </summary>
        public const float MIN_DIST_FOR_PAN_SQ = MIN_DIST_FOR_PAN * MIN_DIST_FOR_PAN;
        /// <summary>
        /// A press that moves more than 48 no longer counts as a click.
        /// </summary>
        public const float MAX_DELTA_FOR_CLICK = 48f;
        public const float MAX_DELTA_FOR_CLICK_SQ = MAX_DELTA_FOR_CLICK * MAX_DELTA_FOR_CLICK;
    }
}
