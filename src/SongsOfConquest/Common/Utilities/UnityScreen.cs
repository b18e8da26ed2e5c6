/*
 * An IScreen adapter that forwards size, monitor resolution and fullscreen state, plus resolution
 * changes, directly to Unity's static Screen API.
 */
using UnityEngine;

namespace SongsOfConquest.Common.Utilities
{
    public class UnityScreen : IScreen
    {
        public int Width => Screen.width;
        public int Height => Screen.height;
        public Resolution MonitorResolution => Screen.currentResolution;
        public bool IsFullscreen => Screen.fullScreen;

        public void SetResolution(int width, int height, FullScreenMode fullscreen, RefreshRate preferredRefreshRate)
        {
            Screen.SetResolution(width, height, fullscreen, preferredRefreshRate);
        }
    }
}
