namespace SongsOfConquest.Client.UI
{
    ///<summary>
    /// When adding or removing style, remember to alter the class FontDefinition and related code
    ///</summary>
    public enum FontStyle
    {
        /// <summary>
        /// The numbers are explicit and not in declaration order, so keep each value when adding or
        /// reordering styles.
        /// </summary>
        Clean = 2,
        Outline = 1,
        Shadow = 0,
        OutlineAndShadow = 3
    }

    ///<summary>   
    ///	Dynamic fonts are in the code, static fonts are place on the item itself
    /// When adding or removing color remember to alter the class FontColorCatalog and FontDefinition
    ///</summary>
    public enum FontColor
    {
        /// <summary>
        /// Colours step by four up to Darkness at 48, then step by one from Highlight; keep
        /// existing numbers stable.
        /// </summary>
        Default = 0,

        White = 4,
        BoneWhite = 8,
        Sand = 12,
        Limestone = 16,
        Warmstone = 20,
        Granite = 24,
        Gold = 28,

        Forest = 32,

        Essence = 36,
        Energy = 40,

        Red = 44,

        Darkness = 48,

        Highlight = 49, // remember between altering font.png and the dynfont catalog that this should match the tint colors
        Tutorial = 50,
        SoftRed = 51,
        Clay = 52,

        StatsRed = 53,
        StatsGreen = 54
    }

    ///<summary>
    /// When adding or removing families remember to alter the class FontManifest and related code
    ///</summary>

    public enum FontType
    {
        /// <summary>
        /// TitleHuge evaluates to 8, two below TitleLarge, so it sorts before the other title
        /// sizes.
        /// </summary>
        TitleHuge = 10 - 2,
        TitleLarge = 10,
        TitleMedium = 12,
        TitleSmall = 14,

        LabelLarge = 20,
        LabelMedium = 22,
        LabelSmall = 24,
        LabelTiny = 26,

        LoreLarge = 30,
        LoreMedium = 32,
        LoreSmall = 34,

        UniversalLarge = 40,
        UniversalMedium = 42,
        UniversalSmall = 44
    }

    /// <summary>
    /// Chooses between the normal and large font sets that a manifest provides.
    /// </summary>
    public enum FontManifestSize
    {
        Normal,
        Large
    }
}
