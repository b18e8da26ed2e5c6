/*
 * A dropdown that does not extend IUIText but declares its own Text, and exposes a Selectable for
 * navigation. It reports how many options it holds and whether it is expanded, takes a FontType,
 * and opens through Show; options come as a list of UITextMeshDropdown.Option, and
 * OnDropdownValueChanged passes nothing.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine.UI;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUITextMeshDropdown : IUITransform, IUISelectableHolder
    {
        Action OnDropdownValueChanged { get; set; }
        int DropdownValue { get; set; }
        int DropdownValueCount { get; }
        void SetDropdownOptions(List<UITextMeshDropdown.Option> options);
        string Text { get; set; }
        bool Interactable { get; set; }

        bool IsExpanded { get; }
        
        FontType DropdownFontType { get; set; }

        void Show();
    }
}
