/*
 * Tells whether a realm, or any realm in a sequence, allows crossplay. Only Everyone and
 * EveryoneExceptDRMFree count, and a null sequence yields false.
 */
using System.Collections.Generic;
using System.Linq;

namespace SongsOfConquest.SocialPlatforms
{
	public static class CrossplayRealmExtensions
	{
		public static bool ContainsCrossplayRealm(this IEnumerable<CrossplayRealm> realms)
		{
			if (realms == null)
				return false;
			return realms.Any(x => x.IsRealmWithCrossplay());
		}

		public static bool IsRealmWithCrossplay(this CrossplayRealm realm)
		{
			return realm is CrossplayRealm.Everyone or CrossplayRealm.EveryoneExceptDRMFree;
		}
	}
}
