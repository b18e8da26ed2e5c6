/*
 * Exposes gamepad options kept in player preferences under fixed keys. Each getter reads the store
 * with a default, and each setter writes the value and raises OnSettingsChanged. Nothing is
 * cached, so a read always reflects the store. Debug options live in a nested class that shares
 * the same store, and its change event is forwarded to the outer one.
 */
using System;
using Fennelia.Utilities;

namespace SongsOfConquest.Client.Settings
{
    public class ClientGamepadSettings
    {
        /// <summary>
        /// Raised after every set, even when the value written equals the stored one.
        /// </summary>
        public Action OnSettingsChanged { get; set; }
        public readonly GamepadDebugSettings DebugSettings;

        private readonly IPlayerPrefs _preferences;

        public ClientGamepadSettings(IPlayerPrefs playerPrefs, bool unlocked)
        {
            _preferences = playerPrefs;
            Unlocked = unlocked;
            // Uses the same preference store as the outer settings.
            DebugSettings = new GamepadDebugSettings(_preferences);
            DebugSettings.OnSettingsChanged += () =>
            {
                // The field is read when the debug event fires, so subscribers added after
                // construction also hear debug changes.
                OnSettingsChanged?.Invoke();
            };
        }

        /// <summary>
        /// Fixed by the constructor and never written to preferences.
        /// </summary>
        public bool Unlocked { get; }

        public bool AutoAim
        {
            get
            {
                return _preferences.GetBool("gamepad_autoaim", false);
            }
            set
            {
                _preferences.SetBool("gamepad_autoaim", value);
                OnSettingsChanged?.Invoke();
            }
        }

        public bool AutoPathOnRelease
        {
            get
            {
                return _preferences.GetBool("gamepad_autopath_on_release_hold", false);
            }
            set
            {
                _preferences.SetBool("gamepad_autopath_on_release_hold", value);
                OnSettingsChanged?.Invoke();
            }
        }

        public bool LimitArtifactDragToAllowedSlots
        {
            get
            {
                // Defaults to true, unlike the other boolean options except CameraAcceleration.
                return _preferences.GetBool("gamepad_limit_artifact_drag_to_allowed_slots", true);
            }
            set
            {
                _preferences.SetBool("gamepad_limit_artifact_drag_to_allowed_slots", value);
                OnSettingsChanged?.Invoke();
            }
        }

        public float CameraSensitivity
        {
            get
            {
                // 0.24 is returned until a value is first set.
                return _preferences.GetFloat("gamepad_camera_sensitivity", 0.24f);
            }
            set
            {
                _preferences.SetFloat("gamepad_camera_sensitivity", value);
                OnSettingsChanged?.Invoke();
            }
        }

        public bool CameraAcceleration
        {
            get
            {
                return _preferences.GetBool("gamepad_camera_acceleration", true);
            }
            set
            {
                _preferences.SetBool("gamepad_camera_acceleration", value);
                OnSettingsChanged?.Invoke();
            }
        }

        public BattleGamepadTileSpeed BattleTileSpeed
        {
            get
            {
                // Stored as an int; the default is Normal, and any stored int is cast without a
                // range check.
                return (BattleGamepadTileSpeed)_preferences.GetInt("gamepad_battle_tile_speed", (int)BattleGamepadTileSpeed.Normal);
            }
            set
            {
                _preferences.SetInt("gamepad_battle_tile_speed", (int)value);
                OnSettingsChanged?.Invoke();
            }
        }

        /// <summary>
        /// Has its own OnSettingsChanged, which the outer constructor subscribes to.
        /// </summary>
        public class GamepadDebugSettings
        {
            public Action OnSettingsChanged { get; set; }

            private readonly IPlayerPrefs _preferences;

            public GamepadDebugSettings(IPlayerPrefs preferences)
            {
                _preferences = preferences;
            }

            public bool TweakJoyconCameraSpeed
            {
                get
                {
                    return _preferences.GetBool("gamepad_debug_tweak_joycon_camspeed", false);
                }
                set
                {
                    _preferences.SetBool("gamepad_debug_tweak_joycon_camspeed", value);
                    OnSettingsChanged?.Invoke();
                }
            }
        }
    }
}
