/*
 * Satisfies the debug settings interface with fixed values: every getter returns a constant and
 * every setter discards its input, so nothing is ever persisted.
 */
namespace SongsOfConquest.Client.Settings
{
    using System;
    using Fennelia.Sound;
    using Fennelia.Utilities;

    public class DisabledClientDebugSettings : IClientDebugSettings
    {
        /// <summary>
        /// Listeners can be attached, but nothing here invokes them.
        /// </summary>
        public Action OnSettingsChanged { get; set; }
        public bool ShowStatsMonitor { get => false; set { } }
        public bool MenuMousePanning { get => false; set { } }
        /// <summary>
        /// Returns true, matching the stored version's default for a missing entry;
        /// EnableMoveToPosition does the same.
        /// </summary>
        public bool RandomEvents { get => true; set { } }
        public bool ShowExtensiveWWiseLogs { get => false; set { } }
        /// <summary>
        /// The same profile the stored version reads when nothing is stored.
        /// </summary>
        public ContentProfileType ContentProfile { get => ContentProfileType.FullStrength0_3; set { } }
        public bool ShowCartographyAudioVisualizer { get => false; set { } }
        public bool ShowCartographyPropertyEffectCameraVisualizer { get => false; set { } }
        public bool ShowExtensiveBacteriaDetails { get => false; set { } }
        public bool EnableAmbienceInLevelEditor { get => false; set { } }
        public bool EnableBattleInteractiveCamera { get => false; set { } }
        public bool FastForwardCutscenes { get => false; set { } }
        public bool ShowRangedAttackBlockageDebugGraphics { get => false; set { } }
        public bool DisableTooltips { get => false; set { } }
        public bool DisableStoryLetterbox { get => false; set { } }
        public bool DisableAdventureHoverIndicators { get => false; set { } }
        public bool DisableAutomaticWielderSelection { get => false; set { } }
        public bool DisableBattleVictoryPopup { get => false; set { } }
        public bool DisableBattleUIAndHoverElements { get => false; set { } }
        public bool DisableBattleAI { get => false; set { } }
        public bool DisableWindEffects { get => false; set { } }
        public bool ToggleUIHotkeyAlwaysActive { get => false; set { } }
        public bool DisableBattleStackSizes { get => false; set { } }
        public float SpellDelay { get => 0; set { } }
        /// <summary>
        /// Returns false, whereas the stored version defaults to true when no entry exists.
        /// </summary>
        public bool CriticalHits { get => false; set { } }
        public bool ShowAudioListener { get => false; set { } }
        public bool ShowAudioEmitters { get => false; set { } }
        public bool EnableMoveToPosition { get => true; set { } }
        public bool EnableLoadingInvalidSaves { get => false; set { } }
        public bool EnableAnalyticsLogs { get => false; set { } }
        public bool EnableExtraZoomOutInAdventure { get => false; set { } }
        /// <summary>
        /// Every remaining flag returns false, so none of the Disable options is ever set here.
        /// </summary>
        public bool DisableGamepadCrosshair { get => false; set { } }
    }
}
