/*
 * A popup of toggle rows: Clear empties it, Add takes a row's text, tooltip, toggle state,
 * interactability and an Action<bool> callback, and OnClosed reports closing.
 */
#region

using System;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUIMultiSelectionPopup : IUITransform
    {
        Action OnClosed { get; set; }
        void Clear();

        void Add(string text, string tooltip, bool toggle, bool interactable, Action<bool> onToggleChanged);
    }
}
