/*
 * Overrides the base client settings' fallback values for display and performance preferences.
 * Each override reads the same key, so a stored entry still wins and only missing entries change.
 */
namespace SongsOfConquest.Client.Settings
{
    using Fennelia.Cartography;
    using Fennelia.Cartography.Rendering;
    using UnityEngine.Scripting;
    using Fennelia.Utilities;

    /// <summary>
    /// Client settings with defaults for the Steam Deck.
    /// </summary>
    public class SteamDeckClientSettings : ClientSettings
    {
        [Preserve]
        public SteamDeckClientSettings(
            IPlayerPrefs playerPrefs,
            IClientCheats cheats,
            IClientDebugSettings clientDebugSettings) : base(playerPrefs, cheats, clientDebugSettings, true)
        {
            // Writes a shared static during construction, so the Steam Deck cartography quality
            // default applies process-wide once an instance exists.
            CartographyConstants.qualityDefault = CartographyQuality.Steamdeck;
        }

        public override UISize UISize => (UISize)_playerPrefs.GetInt("UISize", (int)UISize.LargeHUD);
        public override bool EnableBloom => _playerPrefs.GetInt("EnableBloom", 0) == 1;
        public override bool EnableDOF => _playerPrefs.GetInt("EnableDOF", 1) == 1;
        public override bool UseVSync => _playerPrefs.GetInt("UseVSync", 0) == 1;
        /// <summary>
        /// The fallback affects only the returned value; nothing is written back to the
        /// preferences.
        /// </summary>
        public override int TargetFramerate => _playerPrefs.GetInt("TargetFramerate", 40);
        public override EnergySaveType EnergySave => (EnergySaveType)_playerPrefs.GetInt("EnergySave", (int)EnergySaveType.Low);
        public override GraphicsQuality GraphicsQuality => (GraphicsQuality)_playerPrefs.GetInt("GraphicsQuality", (int)GraphicsQuality.High);
    }

}
