namespace SongsOfConquest.Common.Localization
{
    /// <summary>
    /// Generated from the language manifest: each value is a language definition's id.
    /// </summary>
    public enum LanguageId : ushort
    {
        English = 1,
        French = 2
    }
}
