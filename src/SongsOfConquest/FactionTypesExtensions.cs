/*
 * Helpers for FactionTypes: a check for a specific faction, conversion to and from an integer
 * index, and a random pick among four factions that uses Unity's global random state.
 */
using UnityEngine;

namespace SongsOfConquest
{
    public static class FactionTypesExtensions
    {
        public static bool IsSpecificFaction(this FactionTypes type)
        {
            // Only Neutral and None count as non-specific; every other member returns true.
            return type != FactionTypes.Neutral && type != FactionTypes.None;
        }
        public static int GetFactionIndex(this FactionTypes type)
        {
            // Any and None map to -1; every other value, Neutral included, returns its underlying
            // enum number.
            if (type == FactionTypes.Any || type == FactionTypes.None)
                return -1;
            return (int)type;
        }
        
        public static FactionTypes GetRandomSpecificFaction()
        {
            var value = Random.value;
            // The 0..1 range is split into four equal quarters; e.g. 0.6 falls in the third and
            // gives Concordium.
            if (value < 0.25f)
            {
                return FactionTypes.Republic;
            }
            if (value < 0.5f)
            {
                return FactionTypes.Berseria;
            }
            if (value < 0.75f)
            {
                return FactionTypes.Concordium;
            }

            return FactionTypes.BanditClan;
        }

        public static FactionTypes GetFactionTypeFromIndex(int factionIndex)
        {
            // A number not defined in FactionTypes falls back to Any rather than throwing.
            return System.Enum.IsDefined(typeof(FactionTypes), factionIndex) ? (FactionTypes) factionIndex : FactionTypes.Any;
        }
    }
}
