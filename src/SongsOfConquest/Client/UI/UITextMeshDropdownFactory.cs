/*
 * Zenject placeholder factory for IUITextMeshDropdown; the container binding decides how each
 * instance is built.
 */
using Zenject;

namespace SongsOfConquest.Client.UI
{
    public class UITextMeshDropdownFactory : PlaceholderFactory<IUITextMeshDropdown>
    {
    }
}
