/*
 * Draws random localized names for players, teams and games by building numbered localization
 * keys. Each count constant is the highest key index, because Random.Range with int arguments
 * excludes its upper bound, so 69 gives indexes 1 through 69. Game names combine a random
 * adjective and noun with the player's name through a format key.
 */
using System.Collections.Generic;
using SongsOfConquest.Common.Localization;
using UnityEngine;

namespace SongsOfConquest.Common.Utilities
{
    public static class NameGenerator
    {
        private const int _availablePlayerNames = 69;
        private const int _availableTeamNames = 13;
        private const int _availableGameNameAdjectives = 31;
        private const int _availableGameNameNouns = 31;

        public static string GetPlayerName(ILocalizationHandler localizationHandler, IList<string> bannedNames = null)
        {
            // Dont use localization short hand for greater security
            HashSet<int> selectedNameIndexes = new HashSet<int>();
            // i counts only distinct indexes whose names were banned, so the loop ends once all 69
            // names are found banned. Repeat draws just retry without counting. For example, if
            // index 5 is banned, drawing 5 sets i to 1, drawing 5 again is skipped, and drawing 12
            // returns that name.
            for(int i = 0; i < _availablePlayerNames;)
            {
                int nameIndex = Random.Range(1, _availablePlayerNames + 1);
                if(!selectedNameIndexes.Add(nameIndex))
                {
                    continue;
                }

                string name = localizationHandler.GetText($"NameGenerator/PlayerName/{nameIndex}");
                if (bannedNames == null || !bannedNames.Contains(name))
                {
                    return name;
                }

                ++i;
            }

            // When every name is banned, a random name is returned anyway, so the result may be a
            // banned name.
            return localizationHandler.GetText($"NameGenerator/PlayerName/{Random.Range(1, _availablePlayerNames + 1)}");
        }

        public static string GetTeamName(ILocalizationHandler localizationHandler)
        {
            // Dont use localization short hand for greater security
            return localizationHandler.GetText($"NameGenerator/TeamName/{Random.Range(1, _availableTeamNames + 1)}");
        }

        public static string GetGameName(ILocalizationHandler localizationHandler, string playerName)
        {
            string firstHalf = GetRandomGameNameAdjective(localizationHandler);
            string secondHalf = GetRandomGameNameNoun(localizationHandler);

            // Dont use localization short hand for greater security
            // Since parameters are dynamic, does not matter
            return localizationHandler.GetText("NameGenerator/GameName/Format", new { playerName, firstHalf, secondHalf });
        }

        private static string GetRandomGameNameAdjective(ILocalizationHandler localizationHandler)
        {
            // Dont use localization short hand for greater security
            return localizationHandler.GetText($"NameGenerator/GameNameAdjective/{Random.Range(1, _availableGameNameAdjectives + 1)}");
        }

        private static string GetRandomGameNameNoun(ILocalizationHandler localizationHandler)
        {
            // Dont use localization short hand for greater security
            return localizationHandler.GetText($"NameGenerator/GameNameNoun/{Random.Range(1, _availableGameNameNouns + 1)}");
        }
    }
}
