/*
 * Controls fullscreen state and resolution, and lists the available resolutions overall, windowed
 * and fullscreen. GetLog returns a string.
 */
using UnityEngine;

namespace SongsOfConquest.Utilities
{
    public interface IDisplayManager
    {
        bool Fullscreen { get; set; }
        bool AllowWindowed { get; }


        void SetResolution(Resolution resolution);


        Resolution[] GetAvailableResolutions();
        Resolution[] GetAvailableWindowedResolutions();
        Resolution[] GetAvailableFullscreenResolutions();
        string GetLog();
    }
}
