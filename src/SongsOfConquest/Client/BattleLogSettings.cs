/*
 * Battle log visibility modes, including abilities-only display.
 */
namespace SongsOfConquest.Client
{
    public enum BattleLogSettings
    {
        AutoHide,
        AlwaysShow,
        AlwaysHide,
        ShowAbilitiesOnly
    }
}
