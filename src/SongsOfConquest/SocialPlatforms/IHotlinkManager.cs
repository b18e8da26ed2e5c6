/*
 * Accepts multiplayer invites from either a connect string or a payload, and tries to open a scene
 * from a launch connect string.
 */
using Cysharp.Threading.Tasks;

namespace SongsOfConquest.SocialPlatforms
{
    public interface IHotlinkManager
    {
        void AcceptMultiplayerInvite(string connectString);
        void AcceptMultiplayerInvite(MultiplayerInvitePayload payload);
        UniTask<bool> TryOpenScene(string launchConnectString);
    }
}
