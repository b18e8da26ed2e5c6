using System;
using System.Collections.Generic;
using System.Threading;
using Bitwave.Platform;
using Bitwave.Platform.Steam;
using Cysharp.Threading.Tasks;
using Fennelia.GameConfig;
using UnityEngine;
using UnityEngine.Pool;
using Zenject;
using Object = UnityEngine.Object;

namespace SongsOfConquest.SocialPlatforms
{
	/// <summary>
	/// Global facade that provides a unified interface for platform functionality.
	/// Features 
	/// 	- Platform services
	/// 	- Platform-independent representation of user IDs
	/// 	- Conversion of user IDs to Photon-friendly UTF8 strings 
	/// 	- Computation of crossplay capabilities based on platform, game settings and mod settings.
	/// </summary>
	public class PlatformUtility : IPlatformUtility
	{
		public NativeUserID PrimaryUserNetworkID { get; }

		/// <summary>
		/// The ID as a Photon-friendly string, prefixed with 's-' for Steam.
		/// This is convenient for testing, removing this isn't difficult if there is a concern regarding security.
		/// </summary>
		public string PrimaryUserNetworkIDAsPhotonString { get; }

		/// <summary>
		/// Whether the game is running as a DRM-Free version, for which crossplay is restricted.
		/// </summary>
		public bool CurrentPlatformIsDRMFree => StandaloneVendorMask.Fallback.Includes(_platformInformation.StandaloneVendor);

		public bool CurrentPlatformRequiresCustomPhotonAuthentication => _platformInformation.Platform == Platform.Playstation5 || _platformInformation.IsGameCore;

		private readonly PlatformInformation _platformInformation;
		private readonly IGameConfig _gameConfig;
		private readonly IUserPrivilegeManager _privilegeManager;

		private readonly IPlatformManager _platformManager;
		private readonly ISocialManager _socialManager;

		public PlatformUtility
		(
			IPlatformManager platformManager, 
			[InjectOptional] 
			ISocialManager socialManager, 
			PlatformInformation platformInformation,
			IGameConfig gameConfig,
			IUserPrivilegeManager privilegeManager
		)
		{
			_platformManager = platformManager;
			_socialManager = socialManager;

			_platformInformation = platformInformation;

			_gameConfig = gameConfig;
			_privilegeManager = privilegeManager;

			// If the primary user is not a native local user, both network ID properties stay
			// null, and later crossplay checks run with a null ID.
			if (_platformManager.PrimaryUser is INativeLocalUser primaryUser)
			{
				PrimaryUserNetworkID = primaryUser.NetworkID;
				PrimaryUserNetworkIDAsPhotonString = UserIDToPhotonString(primaryUser.NetworkID);
			}
		}

		/// <summary>
		/// Retrieves a decorated user name for the given network identifier, optionally filling in a fallback
		/// name when the user's name cannot be resolved or is missing.
		/// </summary>
		/// <param name="networkID">The native or off-network user identifier to look up.</param>
		/// <param name="fallbackName">A name to use when the user's display name is unavailable.</param>
		/// <param name="cancellationToken">A token that can cancel the asynchronous operation.</param>
		/// <returns>A <see cref="DecoratedUserName"/> containing the user's display name (or fallback) and that
		/// identifies the platform on which the user is located.</returns>
		public async UniTask<DecoratedUserName> GetDecoratedUserName(NativeUserID networkID, string fallbackName, CancellationToken cancellationToken = default)
		{
			DecoratedUserName decoratedUserName = new DecoratedUserName { OriginalName = fallbackName };

			bool idIsForCurrentPlatform = IsIDForCurrentPlatform(networkID);
			// Users on other platforms get the agnostic icon here, and no guess is made from their
			// ID prefix.
			decoratedUserName.PlatformIcon = idIsForCurrentPlatform ? GetIconForUser(networkID) : PlatformIcon.Agnostic;

			string displayName;
			if (idIsForCurrentPlatform)
			{
				displayName = null;
				// Without a social manager, the feature, or a signed-in user, no lookup is made
				// and the fallback name is used.
				if (_socialManager != null && _socialManager.SupportsFeature(SocialManagerFeature.GetParticularUserName) && _socialManager.SignedInUser != null)
				{
					try
					{
						displayName = await _socialManager.GetName(networkID, cancellationToken);
					}
					catch (Exception e)
					{
						Debug.LogWarning($"Failed to get updated name for user with ID {networkID}: {e.Message}");
					}
				}

				// A failed or empty lookup falls back to the name passed in, so same-platform
				// users always get a filtered name when one was supplied.
				decoratedUserName.FilteredName = displayName ?? fallbackName;
			}
			else
			{
				// Names from other platforms are only shown after masking; with no fallback name
				// or no masking support the filtered name stays null instead of showing the raw
				// text.
				if (!string.IsNullOrEmpty(fallbackName) && _platformManager.SupportsFeature(PlatformFeature.MaskingProfanity))
				{
					displayName = fallbackName;
					try
					{
						MaskProfanityResult maskProfanityResult = await _platformManager.MaskProfanity(fallbackName, new MaskProfanityParameters()
						{
							ProfanityContext = ProfanityContext.UntrustedUserInput
						}, cancellationToken);

						displayName = maskProfanityResult.ResultString;
					}
					catch (PlatformErrorException e)
					{
						// A masking service outage is only logged and the unmasked fallback name
						// is kept; every other platform error reaches the caller.
						if (e.Error.Is(PlatformErrorCode.ExternalServiceError))
						{
							Debug.LogError($"Failed to mask profanity in User Name due to service error ({e.Message}). This may result in a certification failure.");
						}
						else
						{
							throw;
						}
					}
				}
				else
				{
					displayName = null;
				}

				decoratedUserName.FilteredName = displayName;
			}

			return decoratedUserName;
		}

		public string UserIDToPhotonString(NativeUserID id)
		{
			// An off-network ID already holds its whole Photon string, prefix included.
			if (id is OffNetworkUserID)
				return id.StringValue;
			char idPrefix = PhotonStringPrefixForNetworkID(id);
			return $"{idPrefix}-{id.StringValue}";
		}

		public bool IsIDForCurrentPlatform(NativeUserID networkID) => networkID is SteamUserID;

		/// <summary>
		/// Converts a Photon-friendly string representation of a network user id into a NetworkID object
		/// (which is often a cached instance).
		/// </summary>
		/// <param name="photonString">A Photon-friendly encoded user id.</param>
		/// <returns>A NetworkID object that represents the Photon string provided.</returns>
		public NativeUserID TryParseFromString(string photonString)
		{
			// Anything without the one-character prefix and a dash at index 1 is unparseable, so
			// it becomes an invalid off-network ID rather than null; a bare "s-" also lands here.
			if (photonString == null || photonString.Length <= 2 || photonString[1] != '-')
			{
				return OffNetworkUserID.InvalidCache.Get(photonString);
			}

			// Any prefix other than 's' is kept as a valid off-network ID with the whole string,
			// prefix included, so later checks can still read the platform from its first
			// character.
			if (photonString[0] != 's')
			{
				return OffNetworkUserID.ValidCache.Get(photonString);
			}

			// Strips the two-character prefix, so "s-123" is handed to the platform manager as
			// "123"; if that fails to parse, the result is an invalid off-network ID built from
			// the full string.
			string nativePhotonString = photonString[2..];
			return _platformManager.TryParseNativeNetworkID(nativePhotonString) ?? OffNetworkUserID.InvalidCache.Get(photonString);
		}

		/// <summary>
		/// Whether the player is allowed to join a server where the host is using a DRM-Free version of the game.
		/// </summary>
		/// <param name="networkID">The ID of the host.</param>
		/// <returns>Whether the player is allowed to play with this host.</returns>
		public bool CanPlayWithDRMFreeVersions(NativeUserID networkID)
		{
			if (networkID is OffNetworkUserID offNetworkUserID)
			{
				// The prefix is the first character of the stored string, which for a valid
				// off-network ID still carries the platform letter, e.g. "x-..." reads as 'x'.
				char idPrefix = offNetworkUserID.StringValue[0];

				// Hosts whose prefix is 'x' or 'p' are refused; all other prefixes, and every ID
				// that is not off-network, are allowed.
				return idPrefix != 'x' && idPrefix != 'p';
			}

			return true;
		}

		public bool CanPlayWithDRMFreeVersions() => _platformInformation.Platform != Platform.Playstation5 && !_platformInformation.IsGameCore;

		public bool CanPlayWithUnrestrictedContent() => _platformInformation.CanPlayWithUnrestrictedContent();

		public bool CanPlayWithConsoles() => !StandaloneVendorMask.Fallback.Includes(_platformInformation.StandaloneVendor);

		public char GetCurrentPlatformIdentifier()
		{
			return 's';
		}

		public char PhotonStringPrefixForNetworkID(NativeUserID networkID)
		{
			// Every ID that is not a Steam ID gets the 'u' prefix, and TryParseFromString turns
			// 'u' strings back into valid off-network IDs.
			char idPrefix = 'u';
			if (networkID is SteamUserID)
				idPrefix = 's';
			return idPrefix;
		}

		public (Platform platform, StandaloneVendor standaloneVendor) ExtractPlatformInfoFromIdentifier(char platformIdentifier)
		{
			Platform platform = Platform.Unknown;
			StandaloneVendor standaloneVendor = StandaloneVendor.None;

			switch (platformIdentifier)
			{
				case 'p':
					platform = Platform.Playstation5;
					break;
				case 'x':
					platform = Platform.XboxSeriesX;
					break;
				case 's':
					platform = Platform.Windows;
					standaloneVendor = StandaloneVendor.Steam;
					break;
				case 'g':
					platform = Platform.Windows;
					standaloneVendor = StandaloneVendor.GOG;
					break;
				case 'e':
					platform = Platform.Windows;
					standaloneVendor = StandaloneVendor.EGS;
					break;
			}

			return (platform, standaloneVendor);
		}

		public async UniTask<CrossplayRealm[]> GetAvailableCrossplayRealms(bool allowUI, CancellationToken cancellationToken)
		{
			// The Windows Store build reads its own config section
			// ("platformSettings.WindowsStore.crossplay"); every other build is keyed by platform
			// name.
			string configPlatformSegment = CurrentVendor == StandaloneVendor.WindowsStore ? CurrentVendor.ToString() : CurrentPlatform.ToString();

			// The pooled list goes back to the pool when the method exits, so the result is copied
			// into an array first.
			using var pooledObject = CollectionPool<List<CrossplayRealm>, CrossplayRealm>.Get(out var crossplayRealms);

			//	List of possible paths that the above string could be.
			//	+ new Platform
			//	+ StandaloneVendors that have a different configuration
			//		- "platformSettings.WindowsStore.crossplay"
			bool platformIsEnabled = _gameConfig.GetValue($"platformSettings.{configPlatformSegment}.crossplay", true);

			//	Check the configuration first in case it was going to cancel this process anyway.
			//	The prompt will only be shown if the platform has an extra availability requirement.
			bool privilegeRequestResult = platformIsEnabled && await _privilegeManager.RequestPrivilege(UserPrivilege.PublicInteractWithUGC, allowUI, cancellationToken);

			// Crossplay realms are offered only when the config allows it and the privilege is
			// granted; otherwise only the same-ecosystem realm is returned.
			if (privilegeRequestResult)
			{
				// People who are on a supported platform
				if (CanPlayWithDRMFreeVersions())
				{
					crossplayRealms.Add(CrossplayRealm.Everyone);
				}
				
				crossplayRealms.Add(CrossplayRealm.EveryoneExceptDRMFree);
			}
			
			//	In case there is a scenario in which players are blocked from crossplaying, but still want to play with people on the same platform ecosystem.
			crossplayRealms.Add(CrossplayRealm.SameEcoSystem);

			return crossplayRealms.ToArray();
		}

		public Platform CurrentPlatform => _platformInformation.Platform;

		public PlatformIcon CurrentPlatformIcon => GetIconForPlatform(CurrentPlatform, CurrentVendor);

		public StandaloneVendor CurrentVendor => _platformInformation.StandaloneVendor;

		/// <summary>
		/// Retrieves whether both platforms share a common system that may allow crossplay to some degree.
		/// This is useful for preventing players from finding matches on their entirely incompatible game instances.
		/// </summary>
		public bool IsWithinSameEcoSystem(Platform platformA, StandaloneVendor vendorA, Platform platformB, StandaloneVendor vendorB)
		{
			//	Platforms that only match with themselves
			if (platformA == Platform.Playstation5 || platformA == Platform.Switch || platformB == Platform.Playstation5 || platformB == Platform.Switch)
			{
				return platformA == platformB;
			}

			// Xbox consoles and Windows Store builds form one group and every other platform forms
			// another; two players match only if both are in the same group.
			return (platformA != Platform.XboxSeriesX && vendorA != StandaloneVendor.WindowsStore && platformB != Platform.XboxSeriesX && vendorB != StandaloneVendor.WindowsStore) || ((platformA == Platform.XboxSeriesX || vendorA == StandaloneVendor.WindowsStore) && (platformB == Platform.XboxSeriesX || vendorB == StandaloneVendor.WindowsStore));
		}
		/// <summary>
		/// When getting data for another user ID in a crossplay-aware way, this can be used to hint at which platform connection to try first.
		/// </summary>
		/// <param name="userID">The user id to parse into a platform and StandAloneVendor hint.</param>
		/// <param name="platform">The platform that is guessed to be associated with this user id.</param>
		/// <param name="standaloneVendor">The StandAloneVendor that is guessed to be associated with this user id if the platform is Windows.</param>
		public void GuessPlatformForUserID(NativeUserID userID, out Platform platform, out StandaloneVendor standaloneVendor)
		{
			// These first defaults are overwritten straight away, so any ID that is not Steam and
			// not a valid off-network ID is guessed as Windows with no vendor.
			platform = Platform.Unknown;
			standaloneVendor = StandaloneVendor.None;
			platform = Platform.Windows;
			
			if (IsIDForCurrentPlatform(userID))
			{
				platform = Platform.Windows;
				standaloneVendor = StandaloneVendor.Steam;
			}

			// A valid off-network ID takes its platform from its prefix letter; an unknown letter
			// gives Unknown with no vendor.
			if (userID is OffNetworkUserID offNetworkUserID && offNetworkUserID.Valid)
			{
				(platform, standaloneVendor) = ExtractPlatformInfoFromIdentifier(offNetworkUserID.StringValue[0]);
			}
		}

		
		private PlatformIcon GetIconForUser(NativeUserID user)
		{
			if (IsIDForCurrentPlatform(user))
			{
				return GetIconForPlatform(_platformInformation.Platform, _platformInformation.StandaloneVendor);
			}

			GuessPlatformForUserID(user, out Platform platform, out StandaloneVendor standaloneVendor);

			return GetIconForPlatform(platform, standaloneVendor);
		}

		private PlatformIcon GetIconForPlatform(Platform platform, StandaloneVendor standaloneVendor)
		{
			switch (platform)
			{
				case Platform.Windows:
				case Platform.Mac:
					switch (standaloneVendor)
					{
						case StandaloneVendor.None:
						// The fallback vendors are the DRM-free builds, which show no storefront
						// icon.
						case StandaloneVendor.EGSFallback:
						case StandaloneVendor.GOGFallback:
							return PlatformIcon.None;
						case StandaloneVendor.Steam:
							return PlatformIcon.Steam;
						case StandaloneVendor.EGS:
							return PlatformIcon.Epic;
						case StandaloneVendor.GOG:
							return PlatformIcon.GOG;
						case StandaloneVendor.WindowsStore:
							return PlatformIcon.XBL;
						default:
							// A vendor added to the enum without a case here throws for Windows
							// and Mac instead of falling back to no icon.
							throw new ArgumentOutOfRangeException(nameof(standaloneVendor), standaloneVendor, null);
					}
				case Platform.SteamDeck:
					return PlatformIcon.Steam;
				case Platform.Playstation5:
					return PlatformIcon.PSN;
				case Platform.XboxSeriesX:
					return PlatformIcon.XBL;
				case Platform.Switch:
					return PlatformIcon.None;
				case Platform.Unknown:
				default:
					return PlatformIcon.None;
			}
		}
	}
}
