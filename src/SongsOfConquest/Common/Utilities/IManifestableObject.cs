namespace SongsOfConquest.Common.Utilities
{
    /// <summary>
    /// Obsolete: If true, this object should no longer be used. The game ignores these object in all cases.
    ///           Use this instead of deleting objects so that built in games and mods are forwards compatible.
    /// </summary>
    public interface IManifestableObject
    {
        ushort Id { get; }
        
        bool IsObsolete { get; }
    }
}
