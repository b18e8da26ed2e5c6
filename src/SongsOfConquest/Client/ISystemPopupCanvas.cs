/*
 * Popup canvas that can be shown or hidden.
 */
namespace SongsOfConquest.Client
{
    public interface ISystemPopupCanvas
    {
        void Show();

        void Hide();
    }
}
