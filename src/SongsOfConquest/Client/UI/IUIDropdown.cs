/*
 * A dropdown that is also a UI transform and text: options are set as a list, the int
 * DropdownValue is read or written, and OnDropdownValueChanged reports changes without passing the
 * value.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUIDropdown : IUITransform, IUIText
    {
        bool Interactable { get; set; }
        Action OnDropdownValueChanged { get; set; }
        int DropdownValue { get; set; }
        void SetDropdownOptions(List<UIDropdown.Option> options);
    }
}
