/*
 * Lets an element hand out a Unity UI Selectable.
 */
#region

using UnityEngine.UI;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUISelectableHolder
    {
        Selectable GetSelectable();
    }
}
