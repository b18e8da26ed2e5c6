/*
 * Input callback that checks each input event passed in.
 */
namespace SongsOfConquest.Client.InputManagement
{
    public interface IInputEventCallback : IInputCallback
    {
        void CheckInput(InputEvent @event);
    }
}
