/*
 * Callback invoked with the input manager when controls change.
 */
namespace SongsOfConquest.Client.InputManagement
{
    public interface IControlChangeHandler
    {
        void OnControlsChanged(IInputManager inputManager);
    }
}
