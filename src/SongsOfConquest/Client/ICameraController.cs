/*
 * Camera contracts. ICameraController positions, moves, snaps, shakes and fades the camera, and
 * reports view bounds and distance to ground. ICameraDebugController sets zoom values and exposes
 * a callback for each.
 */
using SongsOfConquest.Client.UI;
using UnityEngine;

namespace SongsOfConquest.Client
{
    public interface ICameraController
    {
        bool EnableDragging { get; set; }

        Vector3 Position { get; set; }

        Vector3 CalculateCenterPosition();

        Vector3 CalculateBottomLeftPosition();

        Vector3 CalculateTopRightPosition();

        /// <summary>
        /// Takes a target plus an offset and a flag for small movements; forced defaults to false.
        /// </summary>
        void MoveToPosition(Vector3 position, bool disableSmallMovements, Vector3 offset, bool forced = false);

        void MoveToIncludePosition(Vector3 position, bool forced = false);
        /// <summary>
        /// This overload adds a separate padding for each screen side; the shorter overload has no
        /// padding arguments.
        /// </summary>
        void MoveToIncludePosition(Vector3 position, float leftPadding, float rightPadding, float topPadding, float bottomPadding, bool forced = false);

        void Shake(float magnitude, float duration, float smoothness);

        ICamera Camera { get; }

        float GetDistanceFromGround();

        bool IsMoving { get; }

        /// <summary>
        /// Set the camera position without animation.
        /// </summary>
        /// <param name="position"></param>
        void SnapToPosition(Vector3 position);

        /// <summary>
        /// Check if the given position is inside the current camera bounds.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        bool IsInsideView(Vector3 position);

        void StartFade(FadeDirection direction, float duration, string cameraIdentifier);
    }

    public interface ICameraDebugController
    {
        /// <summary>
        /// Both are settable delegates taking a float, like SetZoom and SetAutoZoom.
        /// </summary>
        System.Action<float> OnZoomSet { get; set; }
        System.Action<float> OnAutoZoomSet { get; set; }

        void SetZoom(float time);
        void SetAutoZoom(float delta);
    }
}
