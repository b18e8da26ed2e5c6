/*
 * A labelled toggle: ToggleValue reads or sets the state, OnToggleValueChanged reports changes,
 * and SetToggleWithoutNotify is a second way to set it.
 */
#region

using System;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUIToggle : IUIText, IUITransform, IUISelectableHolder
    {
        Action OnToggleValueChanged { get; set; }
        bool ToggleValue { get; set; }
        void SetToggleWithoutNotify(bool isOn);
        bool Interactable { get; set; }
    }
}
