/*
 * Toggleable client cheats with a change callback and an any-enabled summary.
 */
using System;

namespace SongsOfConquest.Client.Settings
{
    public interface IClientCheats
    {
        /// <summary>
        /// Settable delegate invoked when the cheat settings change.
        /// </summary>
        Action OnSettingsChanged { get; set; }

        bool MaxedOutResources { get; set; }

        bool AllWieldersToDoomstacks { get; set; }

        bool GiveTroopsMuchMovementAndInitiative { get; set; }

        bool GiveTroopsMuchDamage { get; set; }

        bool DisableBuildTimes { get; set; }

        bool UnlockAllCampaignMaps { get; set; }

        bool FillEssenceWallet { get; set; }

        /// <summary>
        /// HasAnyCheatEnabled only has a getter, unlike the toggles, which are all settable.
        /// </summary>
        bool HasAnyCheatEnabled { get; }

        bool OwnsAllAddons { get; set; }

        /// <summary>
        /// Allows placing AI troops in battlegrounds, where they are normally not allowed.
        /// </summary>
        bool AllowPlacingAITroopsInBattleGrounds { get; set; }
    }
}
