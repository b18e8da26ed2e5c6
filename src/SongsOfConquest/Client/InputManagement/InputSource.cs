/*
 * Device an input came from; Unknown is 0.
 */
namespace SongsOfConquest.Client.InputManagement
{
    public enum InputSource
    {
        Unknown,
        Keyboard,
        Mouse,
        Gamepad,
        Touchscreen
    }
}
