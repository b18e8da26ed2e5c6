/*
 * Declares input-action references, grouped into static classes by context, plus control-scheme
 * name constants and a mapping from gamepad type to scheme name. Every reference is a static
 * readonly field, initialized once from a string literal that spells the field's own name, so all
 * users of a field share that one instance. Apart from the field initializers, the only logic is
 * ForGamepadType, which returns one of three scheme names. Because the action strings are literals
 * rather than nameof, renaming a field leaves its string unchanged and editing a string leaves the
 * field name alone.
 */
using SongsOfConquest.Client.InputManagement;

// ReSharper disable once InconsistentNaming
// ReSharper disable once CheckNamespace
namespace InputActions
{
    /// <summary>
    /// Each class groups its fields into multi-declarator statements, and a new action is added
    /// before a statement's semicolon, separated by a comma. In every existing entry, the string
    /// copies the field name exactly.
    /// </summary>
    public static class Common
    {
        public static readonly ActionReference
            EndTurn = new("EndTurn"),
            TogglePauseMenu = new("TogglePauseMenu"),
            ToggleSpellBook = new("ToggleSpellBook"),
            ToggleHUD = new("ToggleHUD"),
            ToggleChat = new("ToggleChat"),
            ToggleChatType = new("ToggleChatType")
            ;
    }

    /// <summary>
    /// Adventure spreads its references over five statements, split by the subject in each name:
    /// general commands, build menu, kingdom overview, the build-site selector and troop splitting.
    /// </summary>
    public static class Adventure
    {
        public static readonly ActionReference
            NextCommander = new("NextCommander"),
            QuickSave = new("QuickSave"),
            QuickLoad = new("QuickLoad"),
            ToggleInfoMode = new("ToggleInfoMode"),
            FocusSelected = new("FocusSelected"),
            MoveToDestination = new("MoveToDestination"),
            NextTown = new("NextTown"),
            ToggleInventory = new("ToggleInventory")
            ;

        /// <summary>
        /// Building selectors are numbered 1 to 9, nine entries with no 0 or 10, while the
        /// size-category and cycle entries around them carry no number.
        /// </summary>
        public static readonly ActionReference
            BuildMenuSwitchSizeCategory = new("BuildMenuSwitchSizeCategory"),
            BuildMenuSelectSizeCategoryLeft = new("BuildMenuSelectSizeCategoryLeft"),
            BuildMenuSelectSizeCategoryRight = new("BuildMenuSelectSizeCategoryRight"),
            BuildMenuSelectSmallCategory = new("BuildMenuSelectSmallCategory"),
            BuildMenuSelectMediumCategory = new("BuildMenuSelectMediumCategory"),
            BuildMenuSelectLargeCategory = new("BuildMenuSelectLargeCategory"),
            BuildMenuSelectBuilding1 = new("BuildMenuSelectBuilding1"),
            BuildMenuSelectBuilding2 = new("BuildMenuSelectBuilding2"),
            BuildMenuSelectBuilding3 = new("BuildMenuSelectBuilding3"),
            BuildMenuSelectBuilding4 = new("BuildMenuSelectBuilding4"),
            BuildMenuSelectBuilding5 = new("BuildMenuSelectBuilding5"),
            BuildMenuSelectBuilding6 = new("BuildMenuSelectBuilding6"),
            BuildMenuSelectBuilding7 = new("BuildMenuSelectBuilding7"),
            BuildMenuSelectBuilding8 = new("BuildMenuSelectBuilding8"),
            BuildMenuSelectBuilding9 = new("BuildMenuSelectBuilding9"),
            BuildMenuCycleBuildSiteLeft = new("BuildMenuCycleBuildSiteLeft"),
            BuildMenuCycleBuildSiteRight = new("BuildMenuCycleBuildSiteRight"),
            BuildMenuCycleTier = new("BuildMenuCycleTier");

        public static readonly ActionReference
            KingdomOverviewOwnedEntities = new("KingdomOverviewOwnedEntities"),
            KingdomOverviewTroopIncome = new("KingdomOverviewTroopIncome"),
            KingdomOverviewResearch = new("KingdomOverviewResearch"),
            KingdomOverviewMarketplace = new("KingdomOverviewMarketplace"),
            KingdomOverviewCoop = new("KingdomOverviewCoop");

        // Context-sensitive actions (not configurable)
        public static readonly ActionReference
            SelectBuildableBuildSite = new("SelectBuildableBuildSite");

        /// <summary>
        /// Split sizes run 1 through 10, ten entries with no zero, and each number appears only in
        /// the name and its string.
        /// </summary>
        public static readonly ActionReference
            SplitTroopSize1 = new("SplitTroopSize1"),
            SplitTroopSize2 = new("SplitTroopSize2"),
            SplitTroopSize3 = new("SplitTroopSize3"),
            SplitTroopSize4 = new("SplitTroopSize4"),
            SplitTroopSize5 = new("SplitTroopSize5"),
            SplitTroopSize6 = new("SplitTroopSize6"),
            SplitTroopSize7 = new("SplitTroopSize7"),
            SplitTroopSize8 = new("SplitTroopSize8"),
            SplitTroopSize9 = new("SplitTroopSize9"),
            SplitTroopSize10 = new("SplitTroopSize10");
    }

    public static class Battle
    {
        /// <summary>
        /// Battle has only these two references, declared in one statement.
        /// </summary>
        public static readonly ActionReference
            UseAbility = new("UseAbility"),
            ShowAllEnemyInfluence = new("ShowAllEnemyInfluence");
    }

    /// <summary>
    /// Inside namespace InputActions, an unqualified Camera resolves to this class before any type
    /// imported by a using directive, so code in that namespace that means UnityEngine.Camera must
    /// qualify it.
    /// </summary>
    public static class Camera
    {
        public static readonly ActionReference
            MoveCamera = new("MoveCamera"),
            Zoom = new("Zoom"),
            ResetZoom = new("ResetZoom");
    }

    /// <summary>
    /// The same lookup rule makes an unqualified Gamepad here mean this class, not
    /// UnityEngine.InputSystem.Gamepad; inside ControlScheme it instead means that class's string
    /// constant.
    /// </summary>
    public static class Gamepad
    {
        public static readonly ActionReference
            MoveCursor = new("MoveCursor"),
            CursorConfirm = new("CursorConfirm"),
            CursorCancel = new("CursorCancel"),
            CursorSelect = new("CursorSelect");

        // Adventure
        public static readonly ActionReference
            AdventureNorthButton = new("AdventureNorthButton"),
            AdventureEastButton = new("AdventureEastButton"),
            AdventureWestButton = new("AdventureWestButton"),
            AdventureSouthButton = new("AdventureSouthButton");

        // Battle
        public static readonly ActionReference
            BattleInspectTooltip = new("BattleInspectTooltip"),
            OpenSpellbookBattle = new("OpenSpellbookBattle"),
            UIExtraButton1 = new("UIExtraButton1"),
            UIExtraButton2 = new("UIExtraButton2"),
            AlignCursorWithCamera = new("AlignCursorWithCamera");

        // Common
        public static readonly ActionReference
            SelectKingdomHUD = new("SelectKingdomHUD"),
            SelectWielderList = new("SelectWielderList"),
            SelectTownList = new("SelectTownList"),
            OpenTroopHUD = new("OpenTroopHUD");

        /// <summary>
        /// Splitting a class into several statements only groups the lines; these wielder-list
        /// entries are ordinary fields of Gamepad, reached as Gamepad.WielderListLevelUp and so on.
        /// </summary>
        public static readonly ActionReference
            WielderListOpenSpellbook = new("WielderListOpenSpellbook"),
            WielderListOpenWielderSheet = new("WielderListOpenWielderSheet"),
            WielderListLevelUp = new("WielderListLevelUp"),
            WielderListMoveToDestination = new("WielderListMoveToDestination");

        public static readonly ActionReference
            SelectBattleQueue = new("SelectBattleQueue"),
            SelectAttackerQuickbar = new("SelectAttackerQuickbar"),
            SelectDefenderQuickbar = new("SelectDefenderQuickbar"),
            SelectBattleOptionButtons = new("SelectBattleOptionButtons");

        public static readonly ActionReference
            DestroyArtifact = new("DestroyArtifact"),
            DestroyTroop = new("DestroyTroop"),
            ExpandObjectives = new("ExpandObjectives");

        // FPS/State Agnostic non-gameplay actions
        public static readonly ActionReference MainMenuOptions = new("MainMenuOptions");

        public static readonly ActionReference
            Tutorial = new("Tutorial"),
            ExpandTooltips = new("ExpandTooltips");

        // Debug (not shown to the user)
        public static readonly ActionReference
            DebugTweakJoyconSpeed = new("DebugTweakJoyconSpeed"),
            ShowDebugTooltips = new("ShowDebugTooltips"),
            DebugModifier = new("DebugModifier"),
            DebugShowBugReporter = new("DebugShowBugReporter"),
            DebugToggleLargeFont = new("DebugToggleLargeFont"),
            DebugCycleLanguages = new("DebugCycleLanguages"),
            DebugToggleDevConsole = new("DebugToggleDevConsole");
    }

    public static class UI
    {
        /// <summary>
        /// Six generic menu actions; as elsewhere, each string equals its field name.
        /// </summary>
        public static readonly ActionReference
            Navigate = new("Navigate"),
            Confirm = new("Confirm"),
            Cancel = new("Cancel"),
            Scroll = new("Scroll"),
            SwitchTab = new("SwitchTab"),
            ExitMenu = new("ExitMenu");
    }

    public static class MapEditor
    {
        /// <summary>
        /// Thirteen tool references: CycleToolContext followed by twelve entries whose names end in
        /// Tool.
        /// </summary>
        public static readonly ActionReference
            CycleToolContext = new("CycleToolContext"),
            CameraTool = new("CameraTool"),
            DrawEffectTool = new("DrawEffectTool"),
            DrawHeightTool = new("DrawHeightTool"),
            DrawThemeTool = new("DrawThemeTool"),
            DrawStandaloneDecorationTool = new("DrawStandaloneDecorationTool"),
            DrawWaterTool = new("DrawWaterTool"),
            DrawTileTool = new("DrawTileTool"),
            DrawCustomTypeTool = new("DrawCustomTypeTool"),
            DrawDecorationTool = new("DrawDecorationTool"),
            DrawMapEntityTool = new("DrawMapEntityTool"),
            DrawRoadTool = new("DrawRoadTool"),
            DrawBridgeTool = new("DrawBridgeTool");

        /// <summary>
        /// Twelve editor commands in one statement, covering file operations, brush size, undo and
        /// redo, sampling, terrain height and refresh.
        /// </summary>
        public static readonly ActionReference
            Save = new("Save"),
            SaveAs = new("SaveAs"),
            New = new("New"),
            Load = new("Load"),
            BrushSizeUp = new("BrushSizeUp"),
            BrushSizeDown = new("BrushSizeDown"),
            Undo = new("Undo"),
            Redo = new("Redo"),
            Sample = new("Sample"),
            TerrainHeightUp = new("TerrainHeightUp"),
            TerrainHeightDown = new("TerrainHeightDown"),
            Refresh = new("Refresh");
    }

    public static class Trailer
    {
        /// <summary>
        /// Lighting_Light and Lighting_Heavy keep their underscore in the string too, matching the
        /// field names character for character.
        /// </summary>
        public static readonly ActionReference
            Lighting_Light = new("Lighting_Light"),
            Lighting_Heavy = new("Lighting_Heavy"),
            UIOnly = new("UIOnly"),
            LockCamera = new("LockCamera");
    }

    // These are control schemes, NOT device IDs.
    internal static class ControlScheme
    {
        /// <summary>
        /// nameof makes each constant hold its own identifier, so KeyboardMouse is the string
        /// "KeyboardMouse"; renaming a constant therefore also changes the value it carries, unlike
        /// the ActionReference literals above.
        /// </summary>
        public const string KeyboardMouse = nameof(KeyboardMouse);

        // Note: This controller is used for PS4 and PS5 (and DS4) - a UnityEngine.InputSystem.DualShock.DualShockGamepad
        public const string Gamepad = nameof(Gamepad),
            GamepadSwitch = nameof(GamepadSwitch),
            GamepadSteamDeck = nameof(GamepadSteamDeck);

        /// <summary>
        /// Xbox 360, Xbox One and PlayStation types share the plain Gamepad scheme, Steam Deck gets
        /// its own, and both Switch types map to GamepadSwitch; for example SwitchProController
        /// returns "GamepadSwitch". KeyboardMouse is never returned, and any other enum value,
        /// including an undefined cast integer, throws ArgumentOutOfRangeException carrying that
        /// value.
        /// </summary>
        public static string ForGamepadType(GamepadType gamepadType) => gamepadType switch {
            GamepadType.Xbox360 => Gamepad,
            GamepadType.XboxOne => Gamepad,
            GamepadType.PlayStation => Gamepad,
            GamepadType.SteamDeck => GamepadSteamDeck,
            GamepadType.SwitchNPad => GamepadSwitch,
            GamepadType.SwitchProController => GamepadSwitch,
            _ => throw new System.ArgumentOutOfRangeException(nameof(gamepadType), gamepadType, null)
        };
    }
}
