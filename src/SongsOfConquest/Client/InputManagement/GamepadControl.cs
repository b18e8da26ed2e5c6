/*
 * Gamepad controls: left stick, right stick, d-pad.
 */
namespace SongsOfConquest.Client.InputManagement
{
    public enum GamepadControl
    {
        LeftStick,
        RightStick,
        Dpad
    }
}
