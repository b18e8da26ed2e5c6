/*
 * Base input callback exposing the object it belongs to.
 */
namespace SongsOfConquest.Client.InputManagement
{
    public interface IInputCallback
    {
        object CallbackTarget { get; }
    }
}
