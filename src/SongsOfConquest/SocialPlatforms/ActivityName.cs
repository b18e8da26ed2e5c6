/*
 * The activities a player can be in, such as menus, a campaign or an online game.
 */
namespace SongsOfConquest.SocialPlatforms
{
    public enum ActivityName
    {
        InAdventureGame = 0,
        InCampaign = 1,
        InMapEditor = 2,
        InMenus = 3,
        InOnlineGame = 4,
    }
}
