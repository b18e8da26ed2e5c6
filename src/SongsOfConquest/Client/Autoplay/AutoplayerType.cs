/*
 * Which side the autoplayer drives, if any; None is 0.
 */
namespace SongsOfConquest.Client.Autoplay
{
    public enum AutoplayerType
    {
        None,
        HotseatBattle,
        HotseatAdventure,
    }
}
