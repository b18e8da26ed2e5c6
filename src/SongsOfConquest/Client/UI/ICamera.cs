/*
 * Wraps a camera behind ITransform so callers convert points between screen, viewport and world
 * space, read orthographic size, aspect and the near and far distances, and start fades.
 * GetUnityCamera hands back the Unity Camera itself for anything the wrapper does not cover.
 * FadeDirection picks whether StartFade fades in or out.
 */
#region

using Fennelia.Utilities;
using UnityEngine;

#endregion

namespace SongsOfConquest.Client.UI
{
    public enum FadeDirection
    {
        In,
        Out
    }

    public interface ICamera : ITransform
    {
        Vector3 ScreenToWorldPoint(Vector3 position);
        Vector3 WorldToScreenPoint(Vector3 position);
        Vector3 ViewportToWorldPoint(Vector3 position);
        Ray ScreenPointToRay(Vector3 position);
        Vector2 WorldToViewportPoint(Vector3 world);
        Ray ViewportPointToRay(Vector2 point);
        
        float OrthographicSize { get; set; }
        float Aspect { get; }

        Rect GetRect();
        Vector3[] ScreenToWorldPoints(Vector3 position);
        Vector2 ScreenToViewPortPoint(Vector3 screenPosition);

        float far { get; }
        float near { get; }

        Camera GetUnityCamera();
        float StartFade(FadeDirection direction, float duration);
        void StopCinemachineBlending();
    }
}
