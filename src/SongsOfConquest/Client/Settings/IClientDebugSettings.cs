/*
 * Declares the client's debug switches as get/set properties: a content profile, one float delay
 * and many booleans that show extra diagnostics or turn off battle, UI, audio, camera and input
 * behaviours. OnSettingsChanged is the only change notification the interface offers, so code that
 * caches any of these values has to hook it to stay current.
 */
#region

using System;
using Fennelia.Utilities;

#endregion

namespace SongsOfConquest.Client.Settings
{
    public interface IClientDebugSettings
    {
        /// <summary>
        /// Declared as a settable Action rather than an event, so assigning with = replaces every
        /// existing handler; subscribers should combine with += and -= instead.
        /// </summary>
        Action OnSettingsChanged { get; set; }

        ContentProfileType ContentProfile { get; set; }

        bool ShowStatsMonitor { get; set; }

        bool MenuMousePanning { get; set; }

        bool RandomEvents { get; set; }

        bool ShowExtensiveWWiseLogs { get; set; }

        bool ShowExtensiveBacteriaDetails { get; set; }

        bool ShowCartographyAudioVisualizer { get; set; }

        bool ShowCartographyPropertyEffectCameraVisualizer { get; set; }

        bool EnableAmbienceInLevelEditor { get; set; }

        bool EnableBattleInteractiveCamera { get; set; }

        bool FastForwardCutscenes { get; set; }

        bool ShowRangedAttackBlockageDebugGraphics { get; set; }

        bool DisableAutomaticWielderSelection { get; set; }
        bool DisableAdventureHoverIndicators { get; set; }
        bool DisableTooltips { get; set; }

        bool DisableStoryLetterbox { get; set; }

        bool DisableBattleVictoryPopup { get; set; }

        bool DisableBattleUIAndHoverElements { get; set; }

        bool DisableBattleAI { get; set; }

        bool DisableWindEffects { get; set; }

        bool ToggleUIHotkeyAlwaysActive { get; set; }

        /// <summary>
        /// The only float among these settings; the interface fixes no unit or range for it.
        /// </summary>
        float SpellDelay { get; set; }

        bool CriticalHits { get; set; }

        bool ShowAudioListener { get; set; }

        bool ShowAudioEmitters { get; set; }

        bool EnableMoveToPosition { get; set; }

        bool EnableLoadingInvalidSaves { get; set; }
        bool EnableAnalyticsLogs { get; set; }

        bool EnableExtraZoomOutInAdventure { get; set; }

        bool DisableGamepadCrosshair { get; set; }
        
        bool DisableBattleStackSizes { get; set; }
    }
}
