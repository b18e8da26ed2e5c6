/*
 * Zenject factory; the container's bindings decide how each IUITimeInputField is built.
 */
using Zenject;

namespace SongsOfConquest.Client.UI
{
    public class UITimeInputFieldFactory : PlaceholderFactory<IUITimeInputField>
    {
    }
}
