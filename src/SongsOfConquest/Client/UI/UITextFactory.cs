/*
 * A Zenject placeholder factory that produces IUIText instances as the container binding
 * specifies.
 */
using Zenject;

namespace SongsOfConquest.Client.UI
{
    public class UITextFactory : PlaceholderFactory<IUIText>
    {
    }
}
