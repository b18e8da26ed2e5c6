/*
 * Base for text elements: a UI transform with a settable string and color, extended by the
 * dropdown, input field and toggle interfaces.
 */
#region

using SongsOfConquest.Client.UI;
using UnityEngine;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUIText : IUITransform
    {
        string Text { get; set; }
        Color TextColor { get; set; }
    }
}
