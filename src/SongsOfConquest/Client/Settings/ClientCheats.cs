/*
 * Keeps each cheat toggle as an int flag in IPlayerPrefs under a Cheat_ key. Every get reads the
 * flag and every set writes 1 or 0, so toggles persist across sessions and nothing is cached here.
 * Each setter then raises OnSettingsChanged, which ClientSettings relays to its own listeners once
 * its Initialize has run. HasAnyCheatEnabled combines most of the flags into a single check.
 */
using Fennelia.Utilities;
using System;

namespace SongsOfConquest.Client.Settings
{
	public class ClientCheats : IClientCheats
	{
		readonly IPlayerPrefs _playerPrefs;

		public Action OnSettingsChanged { get; set; }

		/// <summary>
		/// Combines eight of the flags with OR. UnlockAllCampaignMaps and OwnsAllAddons are not
		/// part of it, so turning on only those leaves this false.
		/// </summary>
		public bool HasAnyCheatEnabled => MaxedOutResources ||
			AllWieldersToDoomstacks ||
			RemoveSpellRequirements ||
			GiveTroopsMuchMovementAndInitiative ||
			DisableBuildTimes ||
			GiveTroopsMuchDamage ||
			FillEssenceWallet ||
			AllowPlacingAITroopsInBattleGrounds;

        /// <summary>
        /// Only stores the prefs object; nothing is read until a property is accessed.
        /// </summary>
        public ClientCheats(IPlayerPrefs playerPrefs) : base()
		{
			_playerPrefs = playerPrefs;
		}

		public bool MaxedOutResources
		{
			// A missing key defaults to 0, so every cheat starts off, and only a stored 1 reads as
			// true.
			get => _playerPrefs.GetInt("Cheat_MaxedOutResources", 0) == 1;
			set
			{
				// The flag is written before listeners are notified, so a listener that reads the
				// property back sees the new value.
				_playerPrefs.SetInt("Cheat_MaxedOutResources", value ? 1 : 0);
				OnSettingsChanged.SafeInvoke();
			}
		}

		public bool AllWieldersToDoomstacks
		{
			get => _playerPrefs.GetInt("Cheat_AllWieldersToDoomstacks", 0) == 1;
			set
			{
				_playerPrefs.SetInt("Cheat_AllWieldersToDoomstacks", value ? 1 : 0);
				OnSettingsChanged.SafeInvoke();
			}
		}

		public bool RemoveSpellRequirements
		{
			get => _playerPrefs.GetInt("Cheat_RemoveSpellRequirements", 0) == 1;
			set
			{
				_playerPrefs.SetInt("Cheat_RemoveSpellRequirements", value ? 1 : 0);
				OnSettingsChanged.SafeInvoke();
			}
		}

		public bool GiveTroopsMuchMovementAndInitiative
		{
			get => _playerPrefs.GetInt("Cheat_GiveTroopsMuchMovementAndInitiative", 0) == 1;
			set
			{
				_playerPrefs.SetInt("Cheat_GiveTroopsMuchMovementAndInitiative", value ? 1 : 0);
				OnSettingsChanged.SafeInvoke();
			}
		}

		public bool GiveTroopsMuchDamage
		{
			get => _playerPrefs.GetInt("Cheat_GiveTroopsMuchDamage", 0) == 1;
			set
			{
				_playerPrefs.SetInt("Cheat_GiveTroopsMuchDamage", value ? 1 : 0);
				OnSettingsChanged.SafeInvoke();
			}
		}

		public bool DisableBuildTimes
		{
			get => _playerPrefs.GetInt("Cheat_DisableBuildTimes", 0) == 1;
			set
			{
				_playerPrefs.SetInt("Cheat_DisableBuildTimes", value ? 1 : 0);
				OnSettingsChanged.SafeInvoke();
			}
		}

		public bool UnlockAllCampaignMaps
		{
			get => _playerPrefs.GetInt("Cheat_UnlockAllCampaignMaps", 0) == 1;
			set
			{
				_playerPrefs.SetInt("Cheat_UnlockAllCampaignMaps", value ? 1 : 0);
				OnSettingsChanged.SafeInvoke();
			}
		}

		public bool FillEssenceWallet
		{
			get => _playerPrefs.GetInt("Cheat_FillEssenceWallet", 0) == 1;
			set
			{
				_playerPrefs.SetInt("Cheat_FillEssenceWallet", value ? 1 : 0);
				OnSettingsChanged.SafeInvoke();
			}
		}

		public bool OwnsAllAddons
		{
			get => _playerPrefs.GetInt("Cheat_OwnsAllAddons", 0) == 1;
			set
			{
				_playerPrefs.SetInt("Cheat_OwnsAllAddons", value ? 1 : 0);
				OnSettingsChanged.SafeInvoke();
			}
		}

		public bool AllowPlacingAITroopsInBattleGrounds
		{
			get => _playerPrefs.GetInt("Cheat_AllowPlacingAITroopsInBattleGrounds", 0) == 1;
			set
			{
				_playerPrefs.SetInt("Cheat_AllowPlacingAITroopsInBattleGrounds", value ? 1 : 0);
				OnSettingsChanged.SafeInvoke();
			}
		}
	}
}
