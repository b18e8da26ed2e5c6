namespace SongsOfConquest
{
    /// <summary>
    /// Generated from the sound bank manifest (WwiseSoundBankManifest): each value is a bank's id in
    /// the manifest. Scenes list the banks they load.
    /// </summary>
    public enum SoundBankType : ushort
    {
        Init = 1
    }
}
