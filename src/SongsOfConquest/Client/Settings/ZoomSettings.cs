/*
 * Persists camera zoom preferences, reading each value from the store on every get and raising
 * OnSettingsChanged after every set, changed or not. The gamepad default zoom uses two entries, a
 * presence flag and the float itself, to represent an optional value.
 */
namespace SongsOfConquest.Client.Settings
{
    using UnityEngine.Scripting;
    using Fennelia.Utilities;
    using System;

    /// <summary>
    /// Stores settings in player preferences that affect the camera zoom level.
    /// </summary>
    public class ZoomSettings : IZoomSettings
    {
        private readonly IPlayerPrefs _preferences;

        public Action OnSettingsChanged { get; set; }

        public ZoomSettings(IPlayerPrefs preferences)
        {
            _preferences = preferences;
        }

        public float Sensitivity
        {
            get { return _preferences.GetFloat("zoom_sensitivity", 0.05f); }
            set
            {
                _preferences.SetFloat("zoom_sensitivity", value);
                // The null-conditional call skips the event when no listener is attached.
                OnSettingsChanged?.Invoke();
            }
        }

        public bool Invert
        {
            get { return _preferences.GetInt("zoom_invert", 0) == 1; }
            set
            {
                _preferences.SetInt("zoom_invert", value ? 1 : 0);
                OnSettingsChanged?.Invoke();
            }
        }

        public float? GamepadAdventureDefaultZoom
        {
            get
            {
                // When the flag is 1 but the float entry is missing, 2 is returned.
                if (_preferences.GetInt("zoom_useAdvDefaultTime", 0) == 1)
                {
                    return _preferences.GetFloat("zoom_advDefaultTime", 2f);
                }

                return null;
            }
            set
            {
                // Setting null clears only the flag and leaves the previous float in the store.
                _preferences.SetInt("zoom_useAdvDefaultTime", value.HasValue ? 1 : 0);
                if (value.HasValue)
                {
                    _preferences.SetFloat("zoom_advDefaultTime", value.Value);
                }
                OnSettingsChanged?.Invoke();
            }
        }
    }
}
