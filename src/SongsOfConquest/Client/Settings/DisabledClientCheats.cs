/*
 * Implements IClientCheats with every cheat off: each flag reads false, writes are discarded
 * without storing anything or raising OnSettingsChanged, and HasAnyCheatEnabled is always false.
 */
using System;

namespace SongsOfConquest.Client.Settings
{
    public class DisabledClientCheats : IClientCheats
    {
        /// <summary>
        /// Present only to satisfy the interface; nothing in this class invokes it.
        /// </summary>
        public Action OnSettingsChanged { get; set; }

        public bool MaxedOutResources { get => false; set { } }
        public bool AllWieldersToDoomstacks { get => false; set { } }
        public bool GiveTroopsMuchMovementAndInitiative { get => false; set { } }
        public bool GiveTroopsMuchDamage { get => false; set { } }
        public bool DisableBuildTimes { get => false; set { } }
        public bool UnlockAllCampaignMaps { get => false; set { } }
        public bool FillEssenceWallet { get => false; set { } }
        public bool HasAnyCheatEnabled => false;
        public bool OwnsAllAddons { get => false; set { } }

		public bool AllowPlacingAITroopsInBattleGrounds { get => false; set { } }
	}
}
