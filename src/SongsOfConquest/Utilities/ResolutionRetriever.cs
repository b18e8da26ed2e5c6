using System;
using System.Collections.Generic;
using UnityEngine;

namespace SongsOfConquest.Utilities
{
    public class ResolutionRetriever : IResolutionRetriever
    {
        /// <summary>
        /// Retrieves an array of resolutions that match the aspect ratio
        /// of the main display, including the current resolution.
        /// </summary>
        /// <returns>An array of supported resolutions.</returns>
        protected virtual Resolution[] GetSupportedResolutions()
        {
            // Screen.resolutions can be empty, so fall back to a single entry built from the
            // current window size.
            Resolution[] unityResolutions = Screen.resolutions;
            if (unityResolutions.Length == 0)
            {
                return new Resolution[]
                {
                    new() {width = Screen.width, height = Screen.height}
                };
            }

            // The current window size is appended after de-duplication, unless the display list
            // already holds it.
            List<Resolution> supportedResolutions = GetSupportedResolutions(unityResolutions);
            if (!supportedResolutions.Exists(r => r.width == Screen.width && r.height == Screen.height))
            {
                supportedResolutions.Add(new Resolution {width = Screen.width, height = Screen.height});
            }
            return supportedResolutions.ToArray();
        }

        /// <summary>
        /// Calculates the largest windowed resolution given the fullscreen
        /// and native resolutions.
        /// </summary>
        /// <param name="fullscreen">The fullscreen resolution.</param>
        /// <param name="native">The native resolution.</param>
        public static Resolution CalculateBestWindowResolution(Resolution fullscreen, Resolution native)
        {
            const int padding = 32;
            // The division is integer division before the float cast, so the result is already
            // truncated. Example: 1920 / (370 + 32) = 4.
            int maxHorizontal = Mathf.FloorToInt((float) (fullscreen.width / (native.width + padding)));
            int maxVertical = Mathf.FloorToInt((float) (fullscreen.height / (native.height + padding)));
            // Clamped to at least 1 so a fullscreen size smaller than native plus padding still
            // yields the native size, never zero.
            int integerScaling = Mathf.Max(1, Mathf.Min(maxHorizontal, maxVertical));

            return new Resolution
            {
                width = native.width * integerScaling,
                height = native.height * integerScaling
            };
        }

        /// <summary>
        /// Filters out any duplicate widths from the provided list
        /// of resolutions.
        /// </summary>
        /// <param name="resolutions">The list of resolutions.</param>
        /// <returns>A filtered list of resolutions</returns>
        protected virtual List<Resolution> GetSupportedResolutions(Resolution[] resolutions)
        {
            List<Resolution> sortedResolutions = new (resolutions);
            // Sorts descending by height, then width, then refresh rate, so the first entry kept
            // for each size has the highest refresh rate.
            sortedResolutions.Sort((Resolution a, Resolution b) =>
            {
                int heights = b.height.CompareTo(a.height);
                if (heights == 0)
                {
                    int widths = b.width.CompareTo(a.width);
                    if (widths == 0)
                    {
                        return b.refreshRateRatio.CompareTo(a.refreshRateRatio);
                    }

                    return widths;
                }

                return heights;
            });

            List<Resolution> supportedResolutions = new();
            for (int i = 0; i < sortedResolutions.Count; i++)
            {
                Resolution resolution = sortedResolutions[i];
                bool addResolution = true;
                // Linear scan of what is kept so far; quadratic, but display lists are short.
                for (int x = 0; x < supportedResolutions.Count; x++)
                {
                    Resolution supported = supportedResolutions[x];
                    // Refresh rate is ignored here, so entries differing only in refresh rate
                    // collapse into one.
                    if (supported.width == resolution.width && supported.height == resolution.height)
                    {
                        addResolution = false;
                        break;
                    }
                }

                if (addResolution)
                {
                    supportedResolutions.Add(resolution);
                }
            }

            return supportedResolutions;
        }

        /// <inheritdoc/>
        public virtual Resolution[] FullscreenResolutions()
        {
            return GetSupportedResolutions();
        }

        /// <inheritdoc/>
        public virtual Resolution[] WindowedResolutions()
        {
            // Divide native resolution by a factor to filter out resolutions
            // that are larger than the full resolution.
            List<Resolution> supportedResolutions = new (GetSupportedResolutions());

            // Filter for native resolution aspect
            float aspect = 16f / 9f;
            // Screen.currentResolution is the desktop or display mode size, not the window size.
            Resolution currentResolution = Screen.currentResolution;
            // Iterates backwards so RemoveAt does not shift entries not yet visited.
            for (int i = supportedResolutions.Count - 1; i >= 0; i--)
            {
                Resolution candidate = supportedResolutions[i];                
                float candidateAspect = (float) candidate.width / candidate.height;
                // Drops anything at least as large as the current screen in both axes, and
                // anything not 16:9.
                if ((candidate.height >= currentResolution.height && candidate.width >= currentResolution.width) ||
                    !Mathf.Approximately(aspect, candidateAspect))
                {
                    supportedResolutions.RemoveAt(i);
                }
            }
            
            // For a windowed resolution x1, we should always see "370x416" "740x832" "1480x1664"
            // as it scales across resolutions. We should never see a 370x208 for example.
            int nativeHeight = DisplayInformation.NativeHeight;
            // Width is derived from NativeHeight and the 16:9 aspect rather than from a native
            // width.
            int windowedWidth = Mathf.FloorToInt(DisplayInformation.NativeHeight * aspect);
            
            // Number of whole native-height multiples that fit the screen. Example: 1080 / 208 =
            // 5.19.
            float divisor = (float) currentResolution.height / nativeHeight;

            // If our window is 1080p, i.e size 1920x1080, and our native is 16:9, i.e. 370x208
            // then the divisor will be 5, NativeHeight * Divisor => 370*208 creating a 1x
            // resolution that displays at the size of our screen (1920x1080)
            // we want to display all the resolutions up to and including 4x (5 iterations)

            if (Mathf.Approximately(0, divisor - Mathf.Floor(divisor)))
            {
                // A screen that is a whole multiple of the native height drops its own size, as
                // a window of it would not fit; the result is raised back to 1 below.
                divisor--;
            }
            // At least one scaled entry is always added.
            divisor = Mathf.Max(1, Mathf.FloorToInt(divisor));
            
            // Adds scaled sizes from largest to smallest. Example: divisor 5 adds heights 1040,
            // 832, 624, 416, 208.
            for (int i = (int)divisor; i > 0; i--) 
            {
                supportedResolutions.Add(new Resolution {width = windowedWidth * i, height = nativeHeight * i});
            }

            return supportedResolutions.ToArray();
        }
    }
}
