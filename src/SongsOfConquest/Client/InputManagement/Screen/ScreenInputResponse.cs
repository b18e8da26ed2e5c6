/*
 * Holds the state and callbacks of one pointer button or touch. The mouse and touch inputs write
 * its fields each tick, and callers read them or raycast from its current position.
 */
using System;
using SongsOfConquest.Utilities;
using UnityEngine;

namespace SongsOfConquest.Client.InputManagement.Screen
{
    public class ScreenInputResponse : IScreenInputResponse
    {
        public bool IsActive { get; set; }
        public bool IsPanning { get; set; }
        public bool IsHolding { get; set; }

        public Action OnStart { get; set; }
        public Action OnDrag { get; set; }
        public Action OnPan { get; set; }
        public Action OnClick { get; set; }
        public Action OnHold { get; set; }
        public Action OnEnd { get; set; }

        public Vector2 Position { get; set; }
        public Vector2 Delta { get; set; }
        public bool IsOverUI { get; set; }
        /// <summary>
        /// The bounds are inclusive, so a position exactly at (Screen.width, Screen.height) counts
        /// as inside.
        /// </summary>
        public bool IsOverGameWindow => Position.x >= 0 && Position.y >= 0 && UnityEngine.Screen.width >= Position.x && UnityEngine.Screen.height >= Position.y;
        public bool WasActivatedOverUI { get; set; }

        /// <summary>
        /// The -1 starting stamps never equal Time.frameCount, so both flags read false before the
        /// first activation and release.
        /// </summary>
        public bool BecameActiveThisFrame => Time.frameCount == _becameActiveAtFrame;
        public bool BecameInactiveThisFrame => Time.frameCount == _becameInactiveAtFrame;

        private readonly ScreenRaycaster _screenRaycaster = new ScreenRaycaster();
        private readonly ICameraLookup _cameraLookup;

        /// <summary>
        /// -1 means no touch is tracked; touch input stores the finger's id here so it keeps
        /// following the same finger.
        /// </summary>
        internal int _touchId = -1;
        internal float _holdTimer;
        internal Vector2 _touchStartPosition;
        
        internal int _becameInactiveAtFrame = -1;
        internal int _becameActiveAtFrame = -1;
        
        public ScreenInputResponse(ICameraLookup cameraLookup)
        {
            _cameraLookup = cameraLookup;
        }
        
        /// <summary>
        /// Returns the first result in ScreenRaycaster's order (UI hits before world hits), or
        /// default when nothing below has a T.
        /// </summary>
        public T GetInstanceBelow<T>()
        {
            var instances = _screenRaycaster.GetInstancesBelow<T>(Position, _cameraLookup);
            if (instances.Length == 0)
            {
                return default;
            }

            return instances[0];
        }

        public T[] GetInstancesBelow<T>()
        {
            return _screenRaycaster.GetInstancesBelow<T>(Position, _cameraLookup);
        }
    }
}
