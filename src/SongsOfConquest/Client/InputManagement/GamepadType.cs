/*
 * Gamepad families; None is 0 when none applies.
 */
namespace SongsOfConquest.Client.InputManagement
{
    public enum GamepadType
    {
        None,
        Xbox360,
        XboxOne,
        SwitchProController,
        SwitchNPad,
        PlayStation,
        SteamDeck
    }
}
