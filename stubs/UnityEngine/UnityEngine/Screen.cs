// Stand-in for UnityEngine.Screen: a 1920x1080 60 Hz display whose window size and mode SetResolution changes.
using System;

namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    public struct RefreshRate : IComparable<RefreshRate>
    {
        public uint numerator;
        public uint denominator;

        public double value => denominator == 0 ? 0.0 : (double)numerator / denominator;

        public int CompareTo(RefreshRate other) => value.CompareTo(other.value);
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public RefreshRate refreshRateRatio { get; set; }
    }

    public static class Screen
    {
        private const int DisplayWidth = 1920;
        private const int DisplayHeight = 1080;
        private static readonly RefreshRate s_Rate = new RefreshRate { numerator = 60, denominator = 1 };
        private static FullScreenMode s_Mode = FullScreenMode.FullScreenWindow;

        public static int width { get; private set; } = DisplayWidth;
        public static int height { get; private set; } = DisplayHeight;

        public static Resolution currentResolution => Make(DisplayWidth, DisplayHeight);

        // The modes the display offers, smallest first.
        public static Resolution[] resolutions => new[]
        {
            Make(1280, 720), Make(1366, 768), Make(1600, 900), Make(1920, 1080)
        };

        public static bool fullScreen
        {
            get => s_Mode != FullScreenMode.Windowed;
            set => s_Mode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        /// <summary>
        /// preferredRefreshRate is ignored here and the new size applies at once; Unity uses the
        /// requested refresh rate where the display offers it.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, RefreshRate preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            s_Mode = fullscreenMode;
        }

        private static Resolution Make(int w, int h) => new Resolution { width = w, height = h, refreshRateRatio = s_Rate };
    }
}
