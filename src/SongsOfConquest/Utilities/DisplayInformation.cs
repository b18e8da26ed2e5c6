/*
 * Global display metrics from which camera and UI scaling are derived. Width and Height are static
 * fields that callers overwrite, and every derived property reads their current values each time
 * it is accessed.
 */
using System;
using Fennelia.Utilities;
using UnityEngine;

namespace SongsOfConquest.Utilities
{
    public static class DisplayInformation
    {
        [Serializable]
        public class Settings
        {
            public int NativeHeight = 2160;
            public int PixelsPerUnit = 100;
        }

        public static int NativeHeight = 2160;
        public static int PixelsPerUnit = 100;
        public static int Width = 3840;
        public static int Height = 2160;

        public static Action OnResolutionChanged { get; set; }

        public static float RenderScale => CalculateRenderScale(Height);
        public static float MenuScale => CalculateMenuScale(Height);
        
        /// <summary>
        /// Half the visible height in world units: at Height 2160, PixelsPerUnit 100 and
        /// RenderScale 1, this gives 2160 / 200 = 10.8.
        /// </summary>
        public static float OrthographicSize => Height / (2.0f * (PixelsPerUnit * RenderScale));
        public static float Aspect => (float)Width / Height;

        public static Vector3 MakePixelPerfect(Vector3 input)
        {
            return new(MakePixelPerfect(input.x), MakePixelPerfect(input.y), MakePixelPerfect(input.z));
        }

        public static Vector2 MakePixelPerfect(Vector2 input)
        {
            return new(MakePixelPerfect(input.x), MakePixelPerfect(input.y));
        }

        public static float MakePixelPerfect(float input)
        {
            // Snaps to a 1/PixelsPerUnit grid: 1.234 becomes Round(123.4) / 100 = 1.23.
            return Mathf.Round(input * PixelsPerUnit) / PixelsPerUnit;
        }

        private static float CalculateRenderScale(int displayHeight)
        {
            // Below native height the scale steps in quarters, otherwise in whole numbers.
            var divider = displayHeight < NativeHeight ? 4 : 1;
            var scale = (float)displayHeight / NativeHeight;
            // Heights just under a step round up: 2100 gives 0.972 and Ceil(3.89) / 4 = 1, while
            // 1440 gives Floor(2.67) / 4 = 0.5.
            if (scale - Mathf.FloorToInt(scale) > 0.90f)
            {
                scale = Mathf.Ceil(scale * divider) / divider;
            }
            else
            {
                scale = Mathf.Floor(scale * divider) / divider;
            }

            return Math.Max(0.5f, scale);
        }
        
        private static float CalculateMenuScale(int displayHeight)
        {
            var scale = (float)Height / NativeHeight;
            var fractionalPart = scale - Mathf.FloorToInt(scale);
            var platform = Platform.Current;
            // On mobile, Height 5400 gives scale 2.5 and fraction 0.5, so the menu scale becomes
            // RenderScale 2 + 1 = 3.
            var offset = (platform == Platform.Type.Android || platform == Platform.Type.iOS) && scale > 2.0f && fractionalPart > 0.33f ? 1f : 0f;
            return RenderScale + offset;
        }
    }
}
