namespace SongsOfConquest
{
    /// <summary>
    /// Generated from the faction manifest: the playable factions by index, then the special values.
    /// </summary>
    public enum FactionTypes
    {
        Republic = 0,
        Berseria = 1,
        Concordium = 2,
        BanditClan = 3,
        Neutral = 4,
        Any = 5,
        None = 6
    }
}
