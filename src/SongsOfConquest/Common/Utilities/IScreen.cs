/*
 * Reads the screen size, fullscreen state and monitor resolution, and sets the resolution with a
 * full-screen mode and refresh rate.
 */
using UnityEngine;

namespace SongsOfConquest.Common.Utilities
{
    public interface IScreen
    {
        int Width { get; }
        int Height { get; }
        bool IsFullscreen { get; }

        Resolution MonitorResolution { get; }

        void SetResolution(int width, int height, FullScreenMode fullscreen, RefreshRate preferredRefreshRate);
    }
}
