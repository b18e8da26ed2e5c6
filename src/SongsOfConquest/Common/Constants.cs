/*
 * Holds fixed game-wide values in nested static classes grouped by area: platform id prefixes,
 * wall offsets, adventure and battle rules, achievement counts, AI ids, save paths, settings, UI
 * timings and troop limits. No state or logic lives here. Numbers, chars and strings are const, so
 * the C# compiler copies their values into every caller, and changing one means rebuilding those
 * callers. Vector2Int, int4, Color and arrays cannot be const, so they are static fields set up
 * when their class is first used.
 */
using JetBrains.Annotations;
using Unity.Mathematics;
using UnityEngine;

namespace SongsOfConquest.Common
{
    public static class Constants
    {
        public static class Platform
        {
            public const int LOCAL_DB_MAX_ENTRIES = 100;

            /// <summary>
            /// UsedImplicitly only stops JetBrains tools from flagging the member as unused; it has
            /// no effect at run time.
            /// </summary>
            [UsedImplicitly] public const char PREFIX_OFF_NETWORK = 'u';
            [UsedImplicitly] public const char PREFIX_GAMECORE_ID = 'x';
            [UsedImplicitly] public const char PREFIX_PS5_ID = 'p';
            [UsedImplicitly] public const char PREFIX_STEAM_ID = 's';
            [UsedImplicitly] public const char PREFIX_GOG_ID = 'g';
            [UsedImplicitly] public const char PREFIX_EOS_ID = 'e';
            /// <summary>
            /// This is the one prefix left out of ALL_PREFIXES, so a scan of that array never
            /// matches '$'.
            /// </summary>
            [UsedImplicitly] public const char PREFIX_BAD_ID = '$';

            /// <summary>
            /// Be sure to update this when adding new platforms!
            /// </summary>
            [UsedImplicitly] public static readonly char[] ALL_PREFIXES = new[] { PREFIX_OFF_NETWORK, PREFIX_GAMECORE_ID, PREFIX_PS5_ID, PREFIX_STEAM_ID, PREFIX_GOG_ID, PREFIX_EOS_ID };

            /// <summary>
            /// Aliases PREFIX_STEAM_ID, so its value is 's'; pointing it at another prefix constant
            /// changes it everywhere it is compiled in.
            /// </summary>
            [UsedImplicitly] public const char PREFIX_CURRENT_PLATFORM = PREFIX_STEAM_ID;

            public const string EDITOR_LOG_LEVEL_PREFS_KEY = "EditorLogLevel";
        }

        public static class Walls
        {
            /// <summary>
            /// North and south share x = 2 and lie 9 apart on y (5 and -4). East and west share y =
            /// 0 and lie 12 apart on x (8 and -4).
            /// </summary>
            public static Vector2Int NorthGateRelativePos = new Vector2Int(2, 5);
            public static Vector2Int SouthGateRelativePos = new Vector2Int(2, -4);
            public static Vector2Int EastGateRelativePos = new Vector2Int(8, 0);
            public static Vector2Int WestGateRelativePos = new Vector2Int(-4, 0);
            /// <summary>
            /// Vector2Int.down is (0, -1).
            /// </summary>
            public static Vector2Int GarrisonRelativePos = Vector2Int.down;
        }

        public static class Adventure
        {

            /// <summary>
            /// Maximum of different Elevation layers - Slime pit worm burrowing can only operate up to this elevation.
            /// </summary>
            public const int MaxElevations = 8;

            /// <summary>
            /// All four components are 16, so their order makes no difference here.
            /// </summary>
            public static readonly int4 DEFAULT_BACKGROUND_PADDING = new(16, 16, 16, 16);
            /// <summary>
            /// RGBA components run from 0 to 1, and both colors have alpha 1, which makes them
            /// opaque.
            /// </summary>
            public static readonly Color SelectionAndPathActiveColor = new Color(.8f, .8f, .2f, 1.0f);
            public static readonly Color SelectionAndPathInactiveColor = new Color(.65f, .65f, .6f, 1.0f);
            /// <summary>
            /// Same value as Battle.TraversableElevation, but the two are separate constants and
            /// change independently.
            /// </summary>
            public const int TraversableElevation = 1;

            /// <summary>
            /// Both road values are below 1, and cobblestone's 0.5 is lower than dirt's 0.75.
            /// </summary>
            public const float DirtRoadMultiplier = .75f;
            public const float CobblestoneRoadMultiplier = .5f;
            public const float DiagonalMovementMultiplier = 1.4f;
            /// <summary>
            /// Differs from ArtifactMarkets_InteractionCost, which is 0.
            /// </summary>
            public const float InteractMovementCost = .5f;

            /// <summary>
            /// Percentage value of ressources depending on resize in city.
            /// </summary>
            public const float BuildingSellValuePercentage = .5f;

            /// <summary>
            /// Percentage value of ressources that must be lost before a building can be looted.
            /// </summary>
            public const float BuildingLootValuePercentage = .25f;

            /// <summary>
            /// Together with MaxMapHeight, this allows at most 256 × 256 = 65,536 cells.
            /// </summary>
            public const int MaxMapWidth = 256;
            public const int MaxMapHeight = 256;

            public const float FightOrFlight_ArmyComparisonCutoff = 1.5f;
            /// <summary>
            /// At 0.85, written as a fraction of 1, this never reaches certainty.
            /// </summary>
            public const float FightOrFlight_MaxFleeChance = 0.85f;

            /// <summary>
            /// Several join values come in Free and ForGold pairs, each pair with its own number.
            /// </summary>
            public const float FightOrFlight_Join_ArmyCostMultiplier = .8f;
            public const float FightOrFlight_Join_SizeDiffCutoff_Free = 2f;
            public const float FightOrFlight_Join_SizeDiffCutoff_ForGold = 1.5f;
            public const float FightOrFlight_Join_FreeSlotContribution = 0.05f;
            /// <summary>
            /// 0.2 is four times FreeSlotContribution (0.05).
            /// </summary>
            public const float FightOrFlight_Join_FreeSlotsMaxContribution = 0.2f;
            public const float FightOrFlight_Join_HasTroopAlreadyContribution_Free = 0.04f;
            public const float FightOrFlight_Join_HasTroopAlreadyContribution_ForGold = 0.06f;
            public const float FightOrFlight_Join_SizeDiffMaxContribution_Free = 0.15f;
            public const float FightOrFlight_Join_SizeDiffMaxContribution_ForGold = 0.5f;
            public const float FightOrFlight_Flee_XpMultiplier = 0.8f;

            /// <summary>
            /// Thresholds fall from 10 to 4 to 2 as the detail level named in each drops.
            /// </summary>
            public const int ScoutingThreshold_CompleteDetails = 10;
            public const int ScoutingThreshold_CloseDetails = 4;
            public const int ScoutingThreshold_FarDetails = 2;

            public const float HostileStackSizeGrowthLimit = 1.5f;

            #region Turn Timer Values
            public const int TurnTimerTimePerTurn_Base_Default = 60;
            public const int TurnTimerTimePerTurn_PerCommander_Default = 30;
            public const int TurnTimerTimePerTurn_PerTown_Default = 30;
            /// <summary>
            /// 8 * 60 is 480, eight times the base of 60.
            /// </summary>
            public const int TurnTimerTimePerTurn_Max_Default = 8 * 60;
            /// <summary>
            /// Defined as the base value, so changing the base changes this too.
            /// </summary>
            public const int TurnTimerTimePerTurn_IfPreviouslyTimedOut_Default = TurnTimerTimePerTurn_Base_Default;
            /// <summary>
            /// 30 is the smallest per-turn value allowed here, half the base default.
            /// </summary>
            public const int TurnTimerTimePerTurn_MinValue = 30;
            public const int TurnTimerTimeBetweenPeriodicSyncMessages = 10;

            /// <summary>
            /// If the turn timer has this many seconds left the UI will be shown.
            /// </summary>
            public const float TurnTimerUIShowLimit = 90f;
            /// <summary>
            /// If the turn timer has this many seconds left the UI will turn red to let the
            /// players know that time is about to run out.
            /// </summary>
            public const float TurnTimerUIStressLimit = 30f;

            /// <summary>
            /// If the turn timer has this many seconds left the time pressure sounds will play.
            /// </summary>
            public const float TurnTimerUIStressSoundDelay = 10f;
            #endregion

            #region Artifact Markets
            /// <summary>
            /// Number of rounds between restocking artifact market inventory
            /// </summary>
            public const int ArtifactMarkets_RoundsBetweenRestocking = 5;

            /// <summary>
            /// The interaction movement cost for an artifact market, visiting the building is free
            /// </summary>
            public const float ArtifactMarkets_InteractionCost = 0.00f;

            /// <summary>
            /// The power limit below which the highest power artifact will be included when restocking an artifact market
            /// </summary>
            public const int ArtifactMarkets_SinglePowerfulArtifact_PowerLevelLimit = 15;

            /// <summary>
            /// Starting quantity of low power artifacts to give a new market
            /// </summary>
            public const int ArtifactMarkets_InitialLowPowerArtifacts_Quantity = 2;

            /// <summary>
            /// The power limit of low power artifacts used for artifact market restocking and initial stocking
            /// </summary>
            public const int ArtifactMarkets_InitialLowPowerArtifacts_PowerLevelLimit = 10;

            /// <summary>
            /// The power limit added per artifact market restocking e.g. 0,5 / 1,10 / 2,15 ...
            /// </summary>
            public const int ArtifactMarkets_PowerLevelsPerRestocking = 5;

            /// <summary>
            /// The default power limit for artifacts at turn one, used as the limit for randomly loot raid artifacts
            /// </summary>
            public const int ArtifactMarkets_StartingPowerLevelsDefault = 30;
            #endregion
        }

        public static class Battle
        {
            /// <summary>
            /// 13 × 9 gives 117 cells on a default battle map.
            /// </summary>
            public static readonly Vector2Int DEFAULT_MAP_SIZE = new(13, 9);
            /// <summary>
            /// Unlike the adventure padding, the four components differ (16, 32, 16, 10), so their
            /// order matters.
            /// </summary>
            public static readonly int4 DEFAULT_BATTLE_BACKGROUND_PADDING = new(16, 32, 16, 10);
            public const int TraversableElevation = 1;
            /// <summary>
            /// Elevations run up to 3 in battle, compared with Adventure.MaxElevations of 8.
            /// </summary>
            public const int MaxElevation = 3;
            public const int MaxNeighbours = 6;
            /// <summary>
            /// Base and per-difference values are kept separate: 0.2 and 0.1.
            /// </summary>
            public const float HighgroundDamageBaseMultiplier = 0.2f;
            public const float HighgroundDamageDiffMultiplier = 0.1f;
            /// <summary>
            /// Two ranged multipliers reduce by half (0.5) and one doubles (2).
            /// </summary>
            public const float DeadlyRangedDamageMultiplier = 2f;
            public const float HasMovedRangedDamageMultiplier = .5f;
            public const float ShotBlockedRangedDamageMultiplier = .5f;
            /// <summary>
            /// A 0.5 chance, written as a fraction of 1.
            /// </summary>
            public const float ChanceToSayGetsTurnPhrase = .5f;
            public const int TurnTimerTimePerTurn_NoStrike_Default = 120;
            public const int TurnTimerTimePerTurn_WithStrike_Default = 10;
            /// <summary>
            /// 5 is below both per-turn defaults, 120 and 10.
            /// </summary>
            public const int TurnTimerTimePerTurn_Minimum = 5;

            /// <summary>
            /// If the turn timer has this many seconds left the UI will be shown.
            /// </summary>
            public const float TurnTimerUIShowLimit = 45f;
            /// <summary>
            /// If the turn timer has this many seconds left the UI will turn red to let the
            /// players know that time is about to run out.
            /// </summary>
            public const float TurnTimerUIStressLimit = 15f;

            /// <summary>
            /// Each action count starts at one.
            /// </summary>
            public const int DefaultAttacks = 1;
            public const int DefaultRetaliations = 1;
            public const int DefaultAttacksOfOpportunity = 1;

            /// <summary>
            /// Uses -1 on both axes, which no zero-based cell index can equal.
            /// </summary>
            public static readonly Vector2Int NoPosition = new Vector2Int(-1, -1);
        }

        public static class Achievements
        {
            /// <summary>
            /// The wielder levels rise in steps of 8, so level n sits at 8 × n: 8, 16, 24 and 32.
            /// </summary>
            public const int WielderLevel1 = 8;
            public const int WielderLevel2 = 16;
            public const int WielderLevel3 = 24;
            public const int WielderLevel4 = 32;
            /// <summary>
            /// Win counts for the kill streaks rise 2, 3, 4, then 6.
            /// </summary>
            public const int DoubleKillWins = 2;
            public const int MultiKillWins = 3;
            public const int UltraKillWins = 4;
            public const int KillingSpreeWins = 6;
            public const int RepelMineDetonateCount = 3;
            public const int ApocalypseSuccessionCount = 5;
            public const int PhoenixKills = 3;
            public const int ChainLightningKills = 3;
            public const int SorcerousSpreeSpellsCount = 5;
            public const int TroopAttacksCount = 6;
            public const int ChargerCount = 10;
            public const int FrontlineFighterCount = 3;
            public const int FlameAttackKillCount = 3;
            public const int SweepAttackKillCount = 3;
            public const int DamageThreshold = 500;
            public const int BurrowUpAdjacentRangedTroops = 3;
            public const int ComingThroughNumOfAttacksOfOpportunity = 3;
            public const int DeepstrikeNumOfZoCs = 3;

        }

        public static class Ai
        {
            /// <summary>
            /// Each string here is distinct. The first group ends in _reasoner, the second in
            /// _providers, and both groups cover the same five areas.
            /// </summary>
            public static class BindId
            {
                // Projecting interfaces
                public const string ScriptedTeamReasoner = "ai_scripted_team_reasoner";
                public const string TeamReasoner = "ai_team_reasoner";
                public const string CommanderReasoner = "ai_commander_reasoner";
                public const string BattleTroopReasoner = "ai_battle_troop_reasoner";
                public const string CommanderLevelUpReasoner = "ai_commander_level_up_reasoner";

                // Projecting interfaces
                public const string ScriptedTeamProviders = "ai_scripted_team_providers";
                public const string TeamProviders = "ai_team_providers";
                public const string CommanderProviders = "ai_commander_providers";
                public const string BattleTroopProviders = "ai_battle_troop_providers";
                public const string CommanderLevelUpProviders = "ai_commander_level_up_providers";
            }

            public static class Battle
            {
                /// <summary>
                /// These are floats that hold whole numbers, 7 and 5.
                /// </summary>
                public const float SingAbilityNumberOfAlliesForMaxScoreAggressor = 7;
                public const float SingAbilityNumberOfAlliesForMaxScoreDefender = 5;

                /// <summary>
                /// The levels mirror each other around 0.5: High plus Low is 1, and VeryHigh plus
                /// VeryLow is 1.
                /// </summary>
                public static class Aggression
                {
                    public const float VeryHigh = 0.8f;
                    public const float High = 0.65f;
                    public const float Low = 0.35f;
                    public const float VeryLow = 0.2f;
                }
            }

        }

        public static class AnimationDefaults
        {
            public const string IDLE = "Idle";
            public const string USED = "Used";
        }

        public static class Battlegrounds
        {
            /// <summary>
            /// 30,000 gold, against 10 each of the three other resources below.
            /// </summary>
            public const int CUSTOM_ARMY_CREATION_GOLD_AVAILABLE = 30000;
            public const int CUSTOM_ARMY_CREATION_GLIMMER_WEAVE_AVAILABLE = 10;
            public const int CUSTOM_ARMY_CREATION_CELESTIAL_ORE_AVAILABLE = 10;
            public const int CUSTOM_ARMY_CREATION_ANCIENT_AMBER_AVAILABLE = 10;
            public const string PLAYER_ARMY_DEFINITIONS_FOLDER_NAME = "CustomArmies";
            /// <summary>
            /// The extension is stored without a leading dot, like Savegame.FILE_ENDING and
            /// Settings.JsonFileEnding.
            /// </summary>
            public const string PLAYER_ARMY_DEFINITION_FILE_ENDING = "army";

            /// <summary>
            /// Both values lie in 0 to 15, the range below Teams.ColorCount.
            /// </summary>
            public const int ATTACKER_TEAM_COLOR = 0;
            public const int DEFENDER_TEAM_COLOR = 2;
        }

        public static class Calendar
        {
            public const int PAGES_PER_CHAPTER = 7;
        }

        public static class Chat
        {
            /// <summary>
            /// Three attempts, with a delay value of 2 seconds.
            /// </summary>
            public const int MessageProcessAttempts = 3;
            public const float MessageProcessAttemptDelaySeconds = 2;

            public const int MaxMessagesStoredPerTeam = 32;
            /// <summary>
            /// A limit of 60 characters per message, and up to 32 messages stored per team.
            /// </summary>
            public const int MaxMessageLength = 60;
        }

        public static class Commanders
        {
            /// <summary>
            /// Troop slots and commanders are both capped at nine.
            /// </summary>
            public const int MAX_TROOPS = 9;
            public const int MAX_COMMANDERS = 9;
            public const int ARMYVALUE_MEDIUM = 15_000;
            /// <summary>
            /// The large value is twice the medium one (30,000 against 15,000).
            /// </summary>
            public const int ARMYVALUE_LARGE = 30_000;
            public const int SPELLBOOK_QUICKBAR_SIZE = 8;
            public const float LastMovementStepLimit = 0.5f;

            /// <summary>
            /// Skills are capped at 10 and powers at 2.
            /// </summary>
            public const int MaxNumOfSkills = 10;
            public const int MaxNumOfPowers = 2;
        }

        public static class MapEntities
        {
            /// <summary>
            /// The rewards double at each size: 250, 500, 1000.
            /// </summary>
            public const int TroopDwellingPillageGoldReward_Small = 250;
            public const int TroopDwellingPillageGoldReward_Medium = 500;
            public const int TroopDwellingPillageGoldReward_Large = 1000;
        }

        public static class Networking
        {
            /// <summary>
            /// 8192 is 2 to the 13th power.
            /// </summary>
            public const int MAX_CHUNK_SIZE = 8192;
            /// <summary>
            /// Nine here, one more than Teams.MaxTeams; the two constants are independent.
            /// </summary>
            public const int MAX_TEAMS = 9;
        }

        public static class Savegame
        {
            /// <summary>
            /// Every other folder below nests under "Savegames" using forward slashes, so renaming
            /// this one does not rename them.
            /// </summary>
            public const string FOLDER_NAME = "Savegames";
            public const string AUTOSAVE_FOLDER_NAME = "Savegames/Autosaves";
            public const string QUICKSAVE_FOLDER_NAME = "Savegames/Quicksaves";
            public const string ONLINE_SAVE_FOLDER_NAME = "Savegames/Online";
            public const string ONLINE_AUTOSAVE_FOLDER_NAME = "Savegames/Online/Autosaves";
            public const string HOTSEAT_SAVE_FOLDER_NAME = "Savegames/Hotseat";
            public const string HOTSEAT_AUTOSAVE_FOLDER_NAME = "Savegames/Hotseat/Autosaves";
            public const string HOTSEAT_QUICKSAVE_FOLDER_NAME = "Savegames/Hotseat/Quicksaves";
            /// <summary>
            /// Stored without a dot.
            /// </summary>
            public const string FILE_ENDING = "sav";
            /// <summary>
            /// Both prefixes end in an underscore.
            /// </summary>
            public const string AUTOSAVE_PREFIX = "AutoSave_";
            public const string QUICKSAVE_PREFIX = "QuickSave_";

            public const int LEVELEDITOR_AUTO_SAVE_INTERVAL = 60; // In seconds

            /// <summary>
            /// A limit of 30 characters.
            /// </summary>
            public const int MAX_FILE_NAME_LENGTH = 30;
            /// <summary>
            /// Slot 0 is the default; slot 1 is the one named for console user saves.
            /// </summary>
            public const int SAVE_SLOT_DEFAULT = 0;
            public const int SAVE_SLOT_CONSOLE_USER_SAVES = 1;
        }

        public static class Settings
        {
            public const string SettingsPath = "Settings";
            public const string JsonFileEnding = "json";

            /// <summary>
            /// 1920 × 2 and 1080 × 2 come to a reference resolution of 3840 × 2160.
            /// </summary>
            public const float ReferenceResolutionX = 1920f * 2f;
            public const float ReferenceResolutionY = 1080f * 2f;

            public const float LargeUIVerticalScale = 1.19f;

            public const string MiscFilesFolderName = "Misc";
            /// <summary>
            /// Unlike JsonFileEnding, this value already includes its extension.
            /// </summary>
            public const string PlayerStatsFilename = "sts.lvp";

            public const int NonGameplayScenesDefaultFPS = 60;
        }

        public static class Tags
        {
            public const string DebugTag = "Debug";
            public const string PanelNodeTag = "PanelNode";
            public const string NameNodeTag = "NameNode";
            public const string CameraNodeTag = "CameraNode";
            /// <summary>
            /// Named without the Tag suffix, but its value follows the same pattern as the others.
            /// </summary>
            public const string EffectNode = "EffectNode";
        }

        public static class Teams
        {
            public const int MaxBattleOnlyTeams = 2;
            /// <summary>
            /// Eight teams here, and at most two in battle-only play.
            /// </summary>
            public const int MaxTeams = 8;
            public const int ColorCount = 16;
            /// <summary>
            /// Equals ColorCount minus 1, the last index among 16 zero-based colors.
            /// </summary>
            public const int NeutralTeamColor = 15;
        }

        public static class Tutorials
        {
            /// <summary>
            /// The distance to a town before it will trigger a town tutorial.
            /// </summary>
            public const float TownTutorialTriggerDistance = 4;

            /// <summary>
            /// The amount of seconds to wait before showing the movement tutorial.
            /// This is only used if the commander is going to be out of movement.
            /// </summary>
            public const float DelayBeforeShowingMovementTutorialWhenOutOfMovement = 15;

            /// <summary>
            /// A hint threshold of 3 spells and commander level 2.
            /// </summary>
            public const int YouHaveSpellsToCastHint_MinNumberOfSpells = 3;
            public const int YouHaveSpellsToCastHint_MinCommanderLevel = 2;
            public const int MinRoundForResearchHint = 30;
        }

        public static class UIAnimationDurations
        {
            /// <summary>
            /// Values in this class mix times with rates in letters per second.
            /// </summary>
            public const float MENU_ENTRY = 0.2f;
            public const float TUTORIAL_IMG_FADEIN = 0.25f;
            /// <summary>
            /// Example: 100 letters take 0.05 s at 2000 per second, 1 s at 100, and about 2.3 s at
            /// 43.
            /// </summary>
            public const float SUPER_FAST_TYPEWRITER_LETTERS_PER_SECOND = 2000;
            public const float FAST_TYPEWRITER_LETTERS_PER_SECOND = 100f;
            public const float SLOW_TYPEWRITER_LETTERS_PER_SECOND = 43f;
            /// <summary>
            /// Same rate as SLOW_TYPEWRITER_LETTERS_PER_SECOND, but kept as a separate constant.
            /// </summary>
            public const float DIALOGUE_LETTERS_PER_SECOND = 43f;
            public const float DIALOGUE_CONTINUE_ICON_BLINK_INTERVAL = 0.5f;
        }

        public static class Troops
        {
            /// <summary>
            /// Portrait sizes of 32 and 48.
            /// </summary>
            public const int PORTRAIT_SIZE_SMALL = 32;
            public const int PORTRAIT_SIZE_LARGE = 48;
            /// <summary>
            /// 1.5 and 0.5 are separate multipliers, one for an ordinary upgrade and one for an
            /// upgrade in a pool.
            /// </summary>
            public const float TroopUpgradeCostGoldMultiplier = 1.5f;
            public const float TroopUpgradeInPoolCostGoldMultiplier = 0.5f;
            /// <summary>
            /// Essence is capped at 6.
            /// </summary>
            public const int MaxEssence = 6;
        }
    }
}
