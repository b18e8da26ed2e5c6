namespace SongsOfConquest.Client.Settings
{
    /// <summary>
    /// How the battleground chat is shown; stored as its int value, where 1 means on.
    /// </summary>
    public enum BattlegroundChatSetting
    {
        Focused = 1
    }
}
