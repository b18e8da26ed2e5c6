/*
 * Lists the supported resolutions separately for fullscreen and windowed modes.
 */
using UnityEngine;

namespace SongsOfConquest.Utilities
{
    public interface IResolutionRetriever
    {
        Resolution[] FullscreenResolutions();
        Resolution[] WindowedResolutions();
    }
}
