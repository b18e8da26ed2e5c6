/*
 * Write-only int colour setter for team colour nodes.
 */
namespace SongsOfConquest.Client.MapEntities
{
    public interface ITeamColorNode
    {
        int Color { set; }
    }
}
