/*
 * ClientSettings with the gamepad unlocked, defaulting the UI size to large HUD and font when none
 * is stored.
 */
using Fennelia.Utilities;
using UnityEngine;
using UnityEngine.Scripting;
using Zenject;

namespace SongsOfConquest.Client.Settings
{
    public class GameCoreClientSettings : ClientSettings
    {
        [Preserve]
        public GameCoreClientSettings(IPlayerPrefs playerPrefs, IClientCheats cheats, IClientDebugSettings clientDebugSettings) :
        base(playerPrefs, cheats, clientDebugSettings, gamepadUnlocked: true)
        {
        }

        /// <summary>
        /// Only the getter is overridden, so writes still go through the base setter, which stores
        /// the value and updates FontManifest.
        /// </summary>
        public override UISize UISize => (UISize)_playerPrefs.GetInt("UISize", (int)UISize.LargeHUDAndFont);
    }
}
