/*
 * Overrides only the UI size fallback so that it is Normal when unset, relying on the base
 * ClientSettings for everything else.
 */
namespace SongsOfConquest.Client.Settings
{
    using UnityEngine.Scripting;
    using Fennelia.Utilities;

    /// <summary>
    /// Client settings with defaults for PlayStation.
    /// </summary>
    public class PlaystationClientSettings : ClientSettings
    {
        /// <summary>
        /// Preserve keeps build code stripping from removing this constructor.
        /// </summary>
        [Preserve]
        public PlaystationClientSettings(
            IPlayerPrefs playerPrefs,
            IClientCheats cheats,
            IClientDebugSettings clientDebugSettings) : base(playerPrefs, cheats, clientDebugSettings, true) { }

        public override UISize UISize => (UISize)_playerPrefs.GetInt("UISize", (int)UISize.Normal);
    }
}
