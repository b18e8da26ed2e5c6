/*
 * Screen input exposing hover support and three response channels.
 */
namespace SongsOfConquest.Client.InputManagement.Screen
{
    public interface IScreenInput
    {
        bool PlatformSupportHover { get; }

        IScreenInputResponse Primary { get; }

        IScreenInputResponse Secondary { get; }

        IScreenInputResponse Tertiary { get; }
    }
}
