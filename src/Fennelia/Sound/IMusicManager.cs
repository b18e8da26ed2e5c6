namespace Fennelia.Sound
{
    public interface IMusicManager
    {
        /// <summary>
        /// MusicImportance decides whether the request can replace music that is already playing.
        /// </summary>
        void SetType(MusicType type, MusicImportance importance, bool isBattle);

        /// <summary>
        /// Selects music appropriate to the given faction.
        /// </summary>
        void SetFaction(SongsOfConquest.FactionTypes faction);

        /// <summary>
        /// Returns a text description of the music state, for diagnostics.
        /// </summary>
        string Log();
    }
}
