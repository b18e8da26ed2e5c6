/*
 * Camera zoom preferences: a sensitivity, an invert flag and a nullable gamepad adventure default
 * zoom that can hold no value at all.
 */
#region

using System;

#endregion

namespace SongsOfConquest.Client.Settings
{
    public interface IZoomSettings
    {
        Action OnSettingsChanged { get; set; }
        float Sensitivity { get; set; }
        bool Invert { get; set; }
        float? GamepadAdventureDefaultZoom { get; set; }
    }
}
