/*
 * Active input mode: keyboard and mouse, gamepad, or touch.
 */
namespace SongsOfConquest.Client.InputManagement
{
    public enum InputMode
    {
        KeyboardMouse,
        Gamepad,
        Touch
    }
}
