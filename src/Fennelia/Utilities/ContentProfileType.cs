namespace Fennelia.Utilities
{
    /// <summary>
    /// Profiles are ordered: a profile includes every profile with a lower or equal value (see
    /// ContentProfileExtensions), and the values are stored in player prefs, so keep the numbers.
    /// </summary>
    public enum ContentProfileType
    {
        All = 0,
        FullStrength0_3 = 1,
        Experimental = 2,
        Debug = 3
    }
}
