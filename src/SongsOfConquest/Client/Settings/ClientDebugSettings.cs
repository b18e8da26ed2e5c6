/*
 * Persists client debug and developer toggles as player preference entries, reading the store on
 * every get instead of caching. Booleans are stored as 1 or 0, enums as their int value and
 * SpellDelay as a float. Each setter writes its entry and then raises OnSettingsChanged. Three
 * setters (developer tools, stats monitor and menu mouse panning) raise it only when the value
 * really changed. The Wwise log setter also copies its value into SoundManager.
 */
namespace SongsOfConquest.Client.Settings
{
    using Fennelia.Sound;
    using Fennelia.Utilities;
    using System;

    /// <summary>
    /// Stores settings in player preferences that affect client.
    /// </summary>
    public class ClientDebugSettings : IClientDebugSettings
    {
        /// <summary>
        /// This is the only state; the class keeps no copies, so writes made directly to the store
        /// show up on the next get.
        /// </summary>
        private readonly IPlayerPrefs _playerPrefs;

        /// <summary>
        /// Assigning with = replaces earlier listeners, while += combines with them.
        /// </summary>
        public Action OnSettingsChanged { get; set; }
        /// <summary>
        /// Public so that code outside this class can address the same entry as
        /// ShowExtensiveBacteriaDetails.
        /// </summary>
        public static string ShowExtensiveBacteriaDetailsKey = "DebugSettings_ShowExtensiveBacteriaDetails";

        /// <summary>
        /// Constructor.
        /// </summary>
        public ClientDebugSettings(IPlayerPrefs playerPrefs)
        {
            // Nothing is read here; each property reads the store when it is accessed.
            _playerPrefs = playerPrefs;
        }

        public ContentProfileType ContentProfile
        {
            // The int is cast without a check, so a stored number matching no member comes back as
            // that number (a stored 99 reads as (ContentProfileType)99). FullStrength0_3 is used
            // when nothing is stored.
            get { return (ContentProfileType)_playerPrefs.GetInt("debug_contentProfile", (int)ContentProfileType.FullStrength0_3); }
            set
            {
                _playerPrefs.SetInt("debug_contentProfile", (int)value);
                // Raised after the write, so a listener reading ContentProfile gets the new value.
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Should developer tools be visible.
        /// </summary>
        public bool ShowDeveloperTools
        {
            // Only exactly 1 reads as true; a stored 2 or -1 reads as false.
            get { return _playerPrefs.GetInt("developerTools", 0) == 1; }
            set
            {
                // Read before writing so that the event fires only on a real change.
                var previous = ShowDeveloperTools;
                // The entry is rewritten even when the value is the same; only the event is
                // skipped.
                _playerPrefs.SetInt("developerTools", value ? 1 : 0);
                if (previous != value) {
                    OnSettingsChanged.SafeInvoke();
                }
            }
        }

        /// <summary>
        /// Should AI debugger be visible.
        /// </summary>
        public bool ShowAiDebugger
        {
            get { return _playerPrefs.GetInt("aiDebugger", 0) == 1; }
            set
            {
                // Unlike ShowDeveloperTools, this raises the event even when the value is
                // unchanged.
                _playerPrefs.SetInt("aiDebugger", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public AiMapVisualisation AiMapVisualizationType
        {
            // Same unchecked cast as ContentProfile, with Off used when nothing is stored.
            get { return (AiMapVisualisation)_playerPrefs.GetInt("aiMapVisualisation", (int)AiMapVisualisation.Off); }
            set
            {
                _playerPrefs.SetInt("aiMapVisualisation", (int)value);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Should wwise logs be printed to the console.
        /// </summary>
        public bool ShowExtensiveWWiseLogs
        {
            get { return _playerPrefs.GetInt("ExtensiveWWiseLogs", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("ExtensiveWWiseLogs", value ? 1 : 0);
                // The getter never touches SoundManager, so a value stored in an earlier session
                // reaches it only through this setter or other code.
                SoundManager.IsWwiseLoggingEnabled = value;
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Should extensive bacteria details be shown.
        /// </summary>
        public bool ShowExtensiveBacteriaDetails
        {
            // Reads the shared key field at each access, so reassigning that field points this
            // property at a different entry.
            get { return _playerPrefs.GetInt(ShowExtensiveBacteriaDetailsKey, 0) == 1; }
            set
            {
                _playerPrefs.SetInt(ShowExtensiveBacteriaDetailsKey, value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Show the stats monitor.
        /// </summary>
        public bool ShowStatsMonitor
        {
            get { return _playerPrefs.GetInt("settings_statsMonitor", 0) == 1; }
            set
            {
                // Same change check as ShowDeveloperTools.
                var previous = ShowStatsMonitor;
                _playerPrefs.SetInt("settings_statsMonitor", value ? 1 : 0);
                if (previous != value) {
                    OnSettingsChanged.SafeInvoke();
                }
            }
        }

        /// <summary>
        /// Enable the menu mouse panning.
        /// </summary>
        public bool MenuMousePanning
        {
            get { return _playerPrefs.GetInt("MenuMousePanning", 0) == 1; }
            set
            {
                var previous = MenuMousePanning;
                _playerPrefs.SetInt("MenuMousePanning", value ? 1 : 0);
                // Assigning the current value writes it again but stays silent, as in
                // ShowDeveloperTools.
                if (previous != value) {
                    OnSettingsChanged.SafeInvoke();
                }
            }
        }

        /// <summary>
        /// Enable random events.
        /// </summary>
        public bool RandomEvents
        {
            // Defaults to true: a missing entry reads as 1.
            get { return _playerPrefs.GetInt("RandomEvents", 1) == 1; }
            set
            {
                _playerPrefs.SetInt("RandomEvents", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Should the audio visualiser in Cartography be shown.
        /// </summary>
        public bool ShowCartographyAudioVisualizer
        {
            get => _playerPrefs.GetInt("CartographyAudioVisualizer", 0) == 1;
            set
            {
                _playerPrefs.SetInt("CartographyAudioVisualizer", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }


        /// <summary>
        /// Should the property effect camera visualizer be shown in Cartography.
        /// </summary>
        public bool ShowCartographyPropertyEffectCameraVisualizer
        {
            get => _playerPrefs.GetInt("CartographyPropertyEffectCameraVisualizer", 0) == 1;
            set
            {
                _playerPrefs.SetInt("CartographyPropertyEffectCameraVisualizer", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Enable ambience in the level editor.
        /// </summary>
        public bool EnableAmbienceInLevelEditor
        {
            get { return _playerPrefs.GetInt("EnableAmbienceInLevelEditor", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("EnableAmbienceInLevelEditor", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Enable critical hits.
        /// </summary>
        public bool CriticalHits
        {
            // Also defaults to true when no entry exists.
            get { return _playerPrefs.GetInt("CriticalHits", 1) == 1; }
            set
            {
                _playerPrefs.SetInt("CriticalHits", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Is the audio listener visualization displayed.
        /// </summary>
        public bool ShowAudioListener
        {
            get { return _playerPrefs.GetInt("ShowAudioListener", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("ShowAudioListener", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Is the audio emitter visualisation displayed.
        /// </summary>
        public bool ShowAudioEmitters
        {
            get { return _playerPrefs.GetInt("ShowAudioEmitters", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("ShowAudioEmitters", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke(); }
        }

        public bool EnableMoveToPosition
        {
            // The third flag that defaults to true; every other boolean here defaults to false.
            get { return _playerPrefs.GetInt("EnableMoveToPosition", 1) == 1; }
            set
            {
                _playerPrefs.SetInt("EnableMoveToPosition", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public bool EnableLoadingInvalidSaves
        {
            // Stored under EnableLoadingOldSaves rather than the property name; changing the key
            // would leave earlier stored values unread.
            get { return _playerPrefs.GetInt("EnableLoadingOldSaves", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("EnableLoadingOldSaves", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public bool EnableBattleInteractiveCamera
        {
            get { return _playerPrefs.GetInt("EnableBattleInteractiveCamera", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("EnableBattleInteractiveCamera", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public bool FastForwardCutscenes
        {
            get
            {
                return _playerPrefs.GetInt("FastForwardCutscenes", 0) == 1;
            }
            set
            {
                _playerPrefs.SetInt("FastForwardCutscenes", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Is the ranged attack blockage debug graphics enabled.
        /// </summary>
        public bool ShowRangedAttackBlockageDebugGraphics
        {
            // The key, ShowBlockedRangedAttackPreviews, differs from the property name as well.
            get { return _playerPrefs.GetInt("ShowBlockedRangedAttackPreviews", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("ShowBlockedRangedAttackPreviews", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public bool DisableTooltips
        {
            get { return _playerPrefs.GetInt("DisableTooltips", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("DisableTooltips", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public bool DisableStoryLetterbox
        {
            get { return _playerPrefs.GetInt("DisableStoryLetterbox", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("DisableStoryLetterbox", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public bool DisableAdventureHoverIndicators
        {
            get { return _playerPrefs.GetInt("DisableAdventureHoverIndicators", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("DisableAdventureHoverIndicators", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }
        
        public bool DisableAutomaticWielderSelection
        {
            get { return _playerPrefs.GetInt("DisableAutomaticWielderSelection", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("DisableAutomaticWielderSelection", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }
        
        public bool DisableBattleVictoryPopup
        {
            get { return _playerPrefs.GetInt("DisableBattleVictoryPopup", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("DisableBattleVictoryPopup", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }
        
        public bool DisableBattleUIAndHoverElements
        {
            get { return _playerPrefs.GetInt("DisableBattleUIAndHoverElements", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("DisableBattleUIAndHoverElements", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }
        
        public bool DisableBattleAI
        {
            get { return _playerPrefs.GetInt("DisableBattleAI", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("DisableBattleAI", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }
        
        public bool DisableWindEffects {
            get { return _playerPrefs.GetInt("DisableWindEffects", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("DisableWindEffects", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }
        
        public bool ToggleUIHotkeyAlwaysActive {
            get { return _playerPrefs.GetInt("ToggleUIHotkeyAlwaysActive", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("ToggleUIHotkeyAlwaysActive", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }
        
        public float SpellDelay {
            // A float entry with no range check: any value, negatives included, is stored as
            // given, and 0 is read when nothing is stored.
            get { return _playerPrefs.GetFloat("SpellDelay", 0); }
            set
            {
                _playerPrefs.SetFloat("SpellDelay", value);
                OnSettingsChanged.SafeInvoke();
            }
        }
        
        public bool DisableBattleStackSizes
        {
            get { return _playerPrefs.GetInt("DisableBattleStackSizes", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("DisableBattleStackSizes", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// Are analytics logs enabled.
        /// </summary>
        public bool EnableAnalyticsLogs
        {
            get { return _playerPrefs.GetInt("EnableAnalyticsLogs", 0) == 1; }
            set
            {
                _playerPrefs.SetInt("EnableAnalyticsLogs", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public bool EnableExtraZoomOutInAdventure
        {
            get => _playerPrefs.GetInt("EnableExtraZoomOutInAdventure", 0) == 1;
            set
            {
                _playerPrefs.SetInt("EnableExtraZoomOutInAdventure", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }

        public bool DisableGamepadCrosshair
        {
            get => _playerPrefs.GetInt("DisableGamepadCrosshair", 0) == 1;
            set
            {
                // Like most setters here, this raises the event on every set, even when the value
                // is unchanged.
                _playerPrefs.SetInt("DisableGamepadCrosshair", value ? 1 : 0);
                OnSettingsChanged.SafeInvoke();
            }
        }
    }
}
