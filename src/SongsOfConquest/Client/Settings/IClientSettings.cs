/*
 * Describes the player-facing client configuration as get/set properties: display and graphics
 * options, camera and gameplay preferences, level editor choices, save counts and platform
 * toggles. Render scale is the one setting read and written per GraphicsQuality, through a method
 * pair rather than a property. Cheats, debug, gamepad and zoom settings sit behind get-only
 * properties as separate objects, and the debug and zoom objects each carry their own
 * OnSettingsChanged delegate beside this one. UISize lists the HUD size choices.
 */
#region

using System;
using Fennelia.Utilities;

#endregion

namespace SongsOfConquest.Client.Settings
{
    public interface IClientSettings
    {
        /// <summary>
        /// A settable Action, not an event, so = overwrites all other handlers; use += and -= to
        /// share it.
        /// </summary>
        Action OnSettingsChanged { get; set; }

        bool Fullscreen { get; set; }
        bool BattleOnlyShowDeveloperArmies { get; set; }
        string BattleOnlySelectedArmy { get; set; }
        string StoredResolution { get; set; }
        bool UseVSync { get; set; }
        int TargetFramerate { get; set; }
        EnergySaveType EnergySave { get; set; }
        GraphicsQuality GraphicsQuality { get; set; }
        /// <summary>
        /// Reads are keyed by GraphicsQuality, and each call supplies its own defaultValue, so two
        /// callers reading the same tier can pass different defaults.
        /// </summary>
        float GetRenderScale(GraphicsQuality quality, float defaultValue);
        void SetRenderScale(GraphicsQuality quality, float value);
        bool EnableBloom { get; set; }
        bool ConfirmEndTurn { get; set; }
        bool EnableDOF { get; set; }
        bool EnableCloseupCamera { get; set; }
        float Gamma { get; set; }
        int LastPlayedLevel { get; set; }
        /// <summary>
        /// Get-only, so callers cannot swap these sub-objects; they change values through the
        /// instances returned.
        /// </summary>
        IClientCheats Cheats { get; }
        IClientDebugSettings Debug { get; }
        ClientGamepadSettings Gamepad { get; }
        bool EnableBlood { get; set; }
        bool DamageVignette { get; set; }
        bool BattlegroundsChat { get; set; }
        bool LevelEditorAutoLoadPrevious { get; set; }
        LevelEditorMapFilter LevelEditorMapFilter { get; set; }
        bool LevelEditorShowGizmos { get; set; }
        float CritterDensity { get; set; }
        UISize UISize { get; set; }
        BattleLogSettings BattleLogSettings { get; set; }
        bool MovementRange { get; set; }
        bool CameraFollowOwnCommanders { get; set; }
        bool CameraFollowHostileCommanders { get; set; }
        bool CameraFollowAllyCommanders { get; set; }
        bool AutoSelectBuildSite { get; set; }
        bool BattleSlowmotionExit { get; set; }
        bool EdgePanning { get; set; }
        bool AutoequipStrongerArtifacts { get; set; }

        bool UseAdventureMusicInLevelEditor { get; set;}
        bool AllowLargerStackSizesInLevelEditor { get; set; }
        IZoomSettings ZoomSettings { get; }
        int ExtraBattleDelays { get; set; }

        int AmountOfAutoSavesPerLevel { get; set; }
        int FrequencyOfAutoSaves { get; set; }
        int AmountOfQuickSaves { get; set; }

        bool EnableChatSFX { get; set; }

        bool EnableBattleTroopFacingSameDirection { get; set; }

        bool UseDamagePreview { get; set; }
        
        bool UseCameraShake { get; set; }
        
        bool AutoPopulateSpellQuickbar { get; set; }
        
        bool EnableSubtitles { get; set; }
        
        int EndTurnProvider { get; set; }
        
        bool AllowVIP { get; set; }

        public int TotalAdventureGamesFinishedCount { get; set; }
        
        bool EnableSoundInBackground { get; set; }
        
        bool EnablePS5Crossplay { get; set; }
        bool EnableMods { get; set; }
    }

    /// <summary>
    /// Members take the implicit values 0, 1 and 2 in declaration order, so reordering them changes
    /// the integer each one maps to.
    /// </summary>
    public enum UISize
    {
        Normal,
        LargeHUD,
        LargeHUDAndFont
    }
}
