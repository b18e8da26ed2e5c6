/*
 * Mouse buttons: left, right, middle.
 */
namespace SongsOfConquest.Client.InputManagement
{
    public enum MouseButton
    {
        Left,
        Right,
        Middle
    }
}
