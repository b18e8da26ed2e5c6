/*
 * Enumerations for choosing music. MusicImportance ranks a request, and MusicType lists tracks:
 * adventure tracks are tagged AdventureAttribute in a low block, and battle tracks are tagged
 * BattleAttribute in a block starting at 100.
 */
using AK.Wwise;
using Fennelia.Utilities;
using SongsOfConquest;
using UnityEngine;

namespace Fennelia.Sound
{
    public enum MusicImportance
    {
        NotImportant,
        /// <summary>
        /// NotImportant is 0, while Important and Forced sit at the top of the byte range, 254 and
        /// 255.
        /// </summary>
        Important = 254,
        Forced = 255
    }

    public enum MusicType
    {
        /// <summary>
        /// Default is 0 and Silent is 1, so the adventure block runs from Sad at 2 through
        /// Gloomy_Town at 17.
        /// </summary>
        Default,
        Silent,

        // Adventure music types
        [AdventureAttribute] Sad,
        [AdventureAttribute] Calm_Undead,
        [AdventureAttribute] Arleon_Campaign,
        [AdventureAttribute] Happy,
        [AdventureAttribute] Victorious_Arleon,
        [AdventureAttribute] Fantasy_World,
        [AdventureAttribute] Mighty_Barya,
        [AdventureAttribute] Magical_Forest,
        [AdventureAttribute] Loth_Campaign,
        [AdventureAttribute] Rana_Campaign,
        [AdventureAttribute] Barya_Campaign,
        [AdventureAttribute] Dramatic_Arleon,
        [AdventureAttribute] Dramatic_Undead,
        [AdventureAttribute] Dramatic_Rana,
        [AdventureAttribute] Emotional_End,
        /// <summary>
        /// Inserting a member mid-block shifts the value of every later adventure member.
        /// </summary>
        [AdventureAttribute] Gloomy_Town,

        // Battle music types
        [BattleAttribute] Battle_Epic_Arleon = 100,
        [BattleAttribute] Battle_Epic_Rana,
        [BattleAttribute] Battle_Epic_Loth,
        [BattleAttribute] Battle_Epic_Barya,
        [BattleAttribute] Battle_Epic_Geneirc,
        [BattleAttribute] Battle_Epic_Random,
        [BattleAttribute] Battle_Victorious,
        [BattleAttribute] Battle_Dangerous,
        /// <summary>
        /// Battle_All is 108, so the next battle member would take 109.
        /// </summary>
        [BattleAttribute] Battle_All,

        /// <summary>
        /// Unchanged is pinned to 255, clear of both blocks.
        /// </summary>
        Unchanged = 255
    }
}
