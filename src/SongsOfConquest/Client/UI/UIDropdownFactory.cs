/*
 * Zenject placeholder factory for IUIDropdown; the container binding decides how each instance is
 * built.
 */
using Zenject;

namespace SongsOfConquest.Client.UI
{
    public class UIDropdownFactory : PlaceholderFactory<IUIDropdown>
    {
    }
}
