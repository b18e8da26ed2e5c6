/*
 * Input callback ticked with the manager and a poller object.
 */
namespace SongsOfConquest.Client.InputManagement
{
    public interface IInputTickableCallback : IInputCallback
    {
        void TickInput(IInputManager inputManager, object inputPoller);
    }
}
