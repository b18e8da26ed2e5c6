/*
 * Exposes the player's client options as properties that read and write the IPlayerPrefs store on
 * each access, so the flat properties cache nothing here, and each getter's second argument is the
 * value used until the player stores one. Booleans are stored as ints where only 1 reads as true,
 * and enums as their int values. Most setters raise OnSettingsChanged after writing. The cheat,
 * debug, gamepad and zoom objects have their own events, which Initialize forwards into this one
 * and Dispose detaches again. Initialize also applies the stored UI size to FontManifest, and
 * GameCoreClientSettings overrides a virtual member to change its default.
 */
using Fennelia.Utilities;
using Zenject;
using System;
using UnityEngine;
using SongsOfConquest.Client.UI;

namespace SongsOfConquest.Client.Settings
{
    public class ClientSettings : IClientSettings, IInitializable, IDisposable
    {
        /// <summary>
        /// Backing store for every flat property. It is protected so subclasses can read keys with
        /// their own defaults, as GameCoreClientSettings does for UISize.
        /// </summary>
        protected readonly IPlayerPrefs _playerPrefs;
        /// <summary>
        /// Held so that Cheats can return it and Initialize and Dispose can attach to and detach
        /// from its change event.
        /// </summary>
        protected readonly IClientCheats _cheats;
        protected readonly IClientDebugSettings _clientDebugSettings;

        /// <summary>
        /// Carries no argument saying which setting changed, so listeners re-read the properties
        /// they depend on.
        /// </summary>
        public Action OnSettingsChanged { get; set; }

        /// <summary>
        /// Zenject builds the object through this constructor. The gamepadUnlocked flag has to come
        /// either from the container or from a subclass that passes it explicitly, as
        /// GameCoreClientSettings passes true.
        /// </summary>
        [Inject]
        public ClientSettings(IPlayerPrefs playerPrefs, IClientCheats cheats, IClientDebugSettings clientDebugSettings, bool gamepadUnlocked)
        {
            _playerPrefs = playerPrefs;
            _cheats = cheats;
            _clientDebugSettings = clientDebugSettings;
            // Gamepad and ZoomSettings are get-only, so they can be assigned only here. Both use
            // the same prefs store as this object.
            Gamepad = new ClientGamepadSettings(_playerPrefs, gamepadUnlocked);
            ZoomSettings = new ZoomSettings(_playerPrefs);

            // needed to prevent janky transition between adventure view and battle view
            ZoomSettings.GamepadAdventureDefaultZoom = 0.3f;

        }

        public virtual bool Fullscreen
        {
            // A missing key defaults to 1, so a first launch is fullscreen; any stored value other
            // than 1 reads as false.
            get => _playerPrefs.GetInt("fullscreen", 1) == 1;
            set
            {
                _playerPrefs.SetInt("fullscreen", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool BattleOnlyShowDeveloperArmies
        {
            get => _playerPrefs.GetInt("battleOnlyShowDeveloperArmies", 1) == 1;
            set
            {
                _playerPrefs.SetInt("battleOnlyShowDeveloperArmies", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }


        /// <summary>
        /// Stored as free text; this class neither parses nor checks what is written.
        /// </summary>
        public virtual string StoredResolution
        {
            get => _playerPrefs.GetString("StoredResolution", "");
            set
            {
                _playerPrefs.SetString("StoredResolution", value);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual string BattleOnlySelectedArmy
        {
            get => _playerPrefs.GetString("BattleOnlySelectedArmy", "");
            set
            {
                _playerPrefs.SetString("BattleOnlySelectedArmy", value);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Turning vsync on also writes -1 to TargetFramerate, the same value that getter returns
        /// when no key exists, so any framerate cap stored earlier is dropped.
        /// </summary>
        public virtual bool UseVSync
        {
            get => _playerPrefs.GetInt("UseVSync", 1) == 1;
            set
            {
                _playerPrefs.SetInt("UseVSync", value ? 1 : 0);
                if (value)
                {
                    _playerPrefs.SetInt("TargetFramerate", -1);
                }
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// A positive cap such as 60 stores -1 under UseVSync, which the UseVSync getter reads as
        /// false because only 1 counts as true. Zero or a negative value leaves vsync as it was.
        /// </summary>
        public virtual int TargetFramerate
        {
            get => _playerPrefs.GetInt("TargetFramerate", -1);
            set
            {
                _playerPrefs.SetInt("TargetFramerate", value);
                if (value > 0)
                {
                    _playerPrefs.SetInt("UseVSync", -1);
                }
                OnSettingsChanged.SafeInvoke();
            }
        }


        /// <summary>
        /// The getter casts the stored int without a range check, so an int with no matching member
        /// comes back as an unnamed EnergySaveType rather than failing.
        /// </summary>
        public virtual EnergySaveType EnergySave
        {
            get => (EnergySaveType)_playerPrefs.GetInt("EnergySave", (int)EnergySaveType.SaveOnBattle);
            set
            {
                _playerPrefs.SetInt("EnergySave", (int)value);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual GraphicsQuality GraphicsQuality
        {
            get => (GraphicsQuality)_playerPrefs.GetInt("GraphicsQuality", (int)GraphicsQuality.Medium);
            set
            {
                _playerPrefs.SetInt("GraphicsQuality", (int)value);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Each quality level keeps its own scale under a key built from the enum member's name, so
        /// Medium reads renderScaleSetting.Medium. Renaming a member would orphan its stored value.
        /// The caller supplies the fallback, so there is no fixed default here.
        /// </summary>
        public float GetRenderScale(GraphicsQuality quality, float defaultValue)
        {
            return _playerPrefs.GetFloat($"renderScaleSetting.{quality}", defaultValue);
        }

        /// <summary>
        /// Writes the scale for the given quality level only, then notifies listeners in the same
        /// way as the property setters.
        /// </summary>
        public void SetRenderScale(GraphicsQuality quality, float value)
        {
            _playerPrefs.SetFloat($"renderScaleSetting.{quality}", value);
            OnSettingsChanged.SafeInvoke();
        }

        public virtual bool EnableBloom
        {
            get => _playerPrefs.GetInt("EnableBloom", 1) == 1;
            set
            {
                _playerPrefs.SetInt("EnableBloom", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool EnableDOF
        {
            get => _playerPrefs.GetInt("EnableDOF", 1) == 1;
            set
            {
                _playerPrefs.SetInt("EnableDOF", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool ConfirmEndTurn
        {
            get => _playerPrefs.GetInt("confirmEndTurn", 0) == 1;
            set
            {
                _playerPrefs.SetInt("confirmEndTurn", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool EnableCloseupCamera
        {
            get => _playerPrefs.GetInt("enableCloseupCamera", 1) == 1;
            set
            {
                _playerPrefs.SetInt("enableCloseupCamera", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual BattleLogSettings BattleLogSettings
        {
            get => (BattleLogSettings)_playerPrefs.GetInt("battleLogSettings", (int)BattleLogSettings.ShowAbilitiesOnly);
            set
            {
                _playerPrefs.SetInt("battleLogSettings", (int)value);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Reads 0 until a value is stored; any float is accepted without clamping.
        /// </summary>
        public virtual float Gamma
        {
            get => _playerPrefs.GetFloat("gamma", 0f);
            set
            {
                _playerPrefs.SetFloat("gamma", value);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// The setter writes without raising OnSettingsChanged, so listeners are not told when this
        /// value changes.
        /// </summary>
        public virtual int LastPlayedLevel
        {
            get => _playerPrefs.GetInt("lastPlayedLevel", 0);
            set
            {
                _playerPrefs.SetInt("lastPlayedLevel", value);
            }
        }

        /// <summary>
        /// Returns the injected objects themselves. Changes made through them reach this class's
        /// listeners only after Initialize has attached the relay.
        /// </summary>
        public IClientCheats Cheats => _cheats;
        public IClientDebugSettings Debug => _clientDebugSettings;
        public ClientGamepadSettings Gamepad { get; }

        public virtual bool EnableBlood
        {
            get => _playerPrefs.GetInt("enableBlood", 1) == 1;
            set
            {
                _playerPrefs.SetInt("enableBlood", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool EnableFleeFromAttack
        {
            get => _playerPrefs.GetInt("enableFleeFromAttack", 1) == 1;
            set
            {
                _playerPrefs.SetInt("enableFleeFromAttack", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool MovementRange
        {
            get => _playerPrefs.GetInt("enableMovementRange", 0) == 1;
            set
            {
                _playerPrefs.SetInt("enableMovementRange", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool CameraFollowOwnCommanders
        {
            get => _playerPrefs.GetInt("CameraFollowOwnCommanders", 0) == 1;
            set
            {
                _playerPrefs.SetInt("CameraFollowOwnCommanders", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool CameraFollowHostileCommanders
        {
            get => _playerPrefs.GetInt("CameraFollowHostileCommanders", 1) == 1;
            set
            {
                _playerPrefs.SetInt("CameraFollowHostileCommanders", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool CameraFollowAllyCommanders
        {
            get => _playerPrefs.GetInt("CameraFollowAllyCommanders", 1) == 1;
            set
            {
                _playerPrefs.SetInt("CameraFollowAllyCommanders", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool BattleSlowmotionExit
        {
            get => _playerPrefs.GetInt("battleSlowmotionExit", 1) == 1;
            set
            {
                _playerPrefs.SetInt("battleSlowmotionExit", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }


        public virtual bool AutoSelectBuildSite
        {
            get => _playerPrefs.GetInt("AutoSelectBuildSite", 1) == 1;
            set
            {
                _playerPrefs.SetInt("AutoSelectBuildSite", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool EdgePanning
        {
            get => _playerPrefs.GetInt("enableEdgePanning", 0) == 1;
            set
            {
                _playerPrefs.SetInt("enableEdgePanning", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool AutoequipStrongerArtifacts
        {
            get => _playerPrefs.GetInt("enableAutoEquipOfStrongerItems", 1) == 1;
            set
            {
                _playerPrefs.SetInt("enableAutoEquipOfStrongerItems", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Unlike most properties here this one is not virtual, so subclasses cannot change its
        /// default.
        /// </summary>
        public bool AllowLargerStackSizesInLevelEditor
        {
            get => _playerPrefs.GetInt("allowLargerStackSizesInLevelEditor", 0) == 1;
            set
            {
                _playerPrefs.SetInt("allowLargerStackSizesInLevelEditor", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public IZoomSettings ZoomSettings { get; }

        /// <summary>
        /// Defaults are 3 autosaves per level, an autosave frequency of 3 and 5 quick saves; the
        /// setters store any int as given, with no range check.
        /// </summary>
        public virtual int AmountOfAutoSavesPerLevel
        {
            get => _playerPrefs.GetInt("AmountOfAutoSavesPerLevel", 3);
            set
            {
                _playerPrefs.SetInt("AmountOfAutoSavesPerLevel", value);
                // The ?. operator skips the call when no listener is attached.
                OnSettingsChanged?.Invoke();
            }
        }


        public int ExtraBattleDelays
        {
            get => _playerPrefs.GetInt("extraBattleDelays", 0);
            set
            {
                _playerPrefs.SetInt("extraBattleDelays", value);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual int FrequencyOfAutoSaves
        {
            get => _playerPrefs.GetInt("FrequencyOfAutoSaves", 3);
            set
            {
                _playerPrefs.SetInt("FrequencyOfAutoSaves", value);
                OnSettingsChanged?.Invoke();
            }
        }

        public virtual int AmountOfQuickSaves
        {
            get => _playerPrefs.GetInt("AmountOfQuickSaves", 5);
            set
            {
                _playerPrefs.SetInt("AmountOfQuickSaves", value);
                OnSettingsChanged?.Invoke();
            }
        }

        /// <summary>
        /// Reads 30 until a value is stored; the setter accepts any int.
        /// </summary>
        public virtual int AiFrameRateBudget
        {
            get => _playerPrefs.GetInt("AiFrameRateBudget", 30);
            set
            {
                _playerPrefs.SetInt("AiFrameRateBudget", value);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool EnableChatSFX
        {
            get => _playerPrefs.GetInt("enableChatSFX", 1) == 1;
            set
            {
                _playerPrefs.SetInt("enableChatSFX", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool EnableBattleTroopFacingSameDirection
        {
            get => _playerPrefs.GetInt("EnableBattleTroopFacingSameDirection", 1) == 1;
            set
            {
                _playerPrefs.SetInt("EnableBattleTroopFacingSameDirection", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool DamageVignette
        {
            get => _playerPrefs.GetInt("enableDamageVignette", 0) == 1;
            set
            {
                _playerPrefs.SetInt("enableDamageVignette", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool BattlegroundsChat
        {
            get => _playerPrefs.GetInt("BattlegroundsChat", (int)BattlegroundChatSetting.Focused) == 1;
            set
            {
                _playerPrefs.SetInt("BattlegroundsChat", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool LevelEditorAutoLoadPrevious
        {
            get => _playerPrefs.GetInt("LevelEditorAutoLoadPrevious", 1) == 1;
            set
            {
                _playerPrefs.SetInt("LevelEditorAutoLoadPrevious", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual LevelEditorMapFilter LevelEditorMapFilter
        {
            get => (LevelEditorMapFilter)_playerPrefs.GetInt("LevelEditorMapFilter", (int)LevelEditorMapFilter.None);
            set
            {
                _playerPrefs.SetInt("LevelEditorMapFilter", (int)value);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool LevelEditorShowGizmos
        {
            get => _playerPrefs.GetInt("LevelEditorShowGizmos", 1) == 1;
            set
            {
                _playerPrefs.SetInt("LevelEditorShowGizmos", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Reads 1.0 until a value is stored; the value is stored as given, with no clamping.
        /// </summary>
        public virtual float CritterDensity
        {
            get => _playerPrefs.GetFloat("critterDensity", 1.0f);
            set
            {
                _playerPrefs.SetFloat("critterDensity", value);
                OnSettingsChanged?.Invoke();
            }
        }

        public virtual UISize UISize
        {
            get => (UISize)_playerPrefs.GetInt("UISize", (int)UISize.Normal);
            // The size is written before HandleLargeFontChanged runs, because that method reads
            // UISize back. In the reverse order, FontManifest would get the old size.
            set 
            { 
                _playerPrefs.SetInt("UISize", (int)value);

                HandleLargeFontChanged();

                OnSettingsChanged?.Invoke();
            }
        }

        public virtual bool UseAdventureMusicInLevelEditor
        {
            get => _playerPrefs.GetInt("UseAdventureMusicInLevelEditor", 0) == 1;
            set
            {
                _playerPrefs.SetInt("UseAdventureMusicInLevelEditor", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }


        public virtual bool UseDamagePreview
        {
            get => _playerPrefs.GetInt("UseDamagePreview", 1) == 1;
            set
            {
                _playerPrefs.SetInt("UseDamagePreview", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool UseCameraShake
        {
            get => _playerPrefs.GetInt("UseCameraShake", 1) == 1;
            set
            {
                _playerPrefs.SetInt("UseCameraShake", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool AutoPopulateSpellQuickbar
        {
            get => _playerPrefs.GetInt("AutoPopulateSpellQuickbar", 1) == 1;
            set
            {
                _playerPrefs.SetInt("AutoPopulateSpellQuickbar", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual bool EnableSubtitles
        {
            get => _playerPrefs.GetInt("EnableCutscenes", 1) == 1;
            set
            {
                _playerPrefs.SetInt("EnableCutscenes", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public virtual int EndTurnProvider
        {
            get => _playerPrefs.GetInt("EndTurnProvider", 0);
            set
            {
                _playerPrefs.SetInt("EndTurnProvider", value);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public bool AllowVIP
        {
            get => _playerPrefs.GetInt("AllowVIP", 1) == 1;
            set
            {
                _playerPrefs.SetInt("AllowVIP", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// A counter that, like LastPlayedLevel, is written without raising OnSettingsChanged.
        /// </summary>
        public int TotalAdventureGamesFinishedCount
        {
            get => _playerPrefs.GetInt("TotalAdventureGamesFinishedCount", 0);
            set => _playerPrefs.SetInt("TotalAdventureGamesFinishedCount", value);
        }

        public bool EnableSoundInBackground
        {
            get => _playerPrefs.GetInt("EnableSoundInBackground", 1) == 1;
            set
            {
                _playerPrefs.SetInt("EnableSoundInBackground", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public bool EnablePS5Crossplay
        {
            get => _playerPrefs.GetInt("EnablePS5Crossplay", 1) == 1;
            set
            {
                _playerPrefs.SetInt("EnablePS5Crossplay", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public bool EnableMods
        {
            get => _playerPrefs.GetInt("EnableMods", 1) == 1;
            set
            {
                _playerPrefs.SetInt("EnableMods", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Attaches the relay to the events of the four sub-settings objects, then pushes the
        /// stored UI size into FontManifest so that the font mode matches the saved value from the
        /// start. Calling this twice would attach the relay twice, so each sub-setting change would
        /// be relayed twice.
        /// </summary>
        public virtual void Initialize()
        {
            _cheats.OnSettingsChanged += HandleSubSettingChanged;
            _clientDebugSettings.OnSettingsChanged += HandleSubSettingChanged;
            Gamepad.OnSettingsChanged += HandleSubSettingChanged;
            ZoomSettings.OnSettingsChanged += HandleSubSettingChanged;

            HandleLargeFontChanged();
        }

        /// <summary>
        /// Removes exactly the handlers Initialize added. The method group creates an equal
        /// delegate, so -= finds and removes it. Without this, the sub-settings' events would keep
        /// referencing this object after it is disposed.
        /// </summary>
        public virtual void Dispose()
        {
            _cheats.OnSettingsChanged -= HandleSubSettingChanged;
            _clientDebugSettings.OnSettingsChanged -= HandleSubSettingChanged;
            Gamepad.OnSettingsChanged -= HandleSubSettingChanged;
            ZoomSettings.OnSettingsChanged -= HandleSubSettingChanged;
        }

        /// <summary>
        /// Relay target for the sub-settings' events; it turns each of their changes into this
        /// object's OnSettingsChanged.
        /// </summary>
        void HandleSubSettingChanged() => OnSettingsChanged.SafeInvoke();
        /// <summary>
        /// FontManifest.LargeMode is static, so this sets a global flag. It reads the virtual
        /// UISize, so a subclass default such as GameCoreClientSettings' LargeHUDAndFont is used
        /// when no size is stored. Only LargeHUDAndFont turns large mode on.
        /// </summary>
        void HandleLargeFontChanged() => FontManifest.LargeMode = UISize == UISize.LargeHUDAndFont;
    }
}
