/*
 * Zenject factory; the container's bindings decide how each IUIToggle is built.
 */
using Zenject;

namespace SongsOfConquest.Client.UI
{
    public class UIToggleFactory : PlaceholderFactory<IUIToggle>
    {
    }
}
