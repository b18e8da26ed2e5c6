/*
 * Wraps a UnityEngine.UI Dropdown found among its children, exposing its value, options and
 * interactability, plus a separate child Text label. The dropdown is looked up and its change
 * listener attached on first use only. Each value change is forwarded to OnDropdownValueChanged
 * without the index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
namespace SongsOfConquest.Client.UI
{
    public class UIDropdown : UITransform, IUIDropdown
    {
        private Dropdown _dropdown;
        private Text _text;

        private Dropdown GetDropdown()
        {
            // Caching the dropdown means the listener is added once, however many times this is
            // called.
            if (_dropdown == null)
            {
                _dropdown = GetComponentInChildren<Dropdown>();

                _dropdown.onValueChanged.AddListener(
                    (v) =>
                    {
                        HandleValueChanged(v);
                    });
            }

            return _dropdown;
        }

        public bool Interactable
        {
            get => GetDropdown().interactable;
            set 
            { 
                GetDropdown().interactable = value; 
                // Setting interactability also shows or hides InputIcon to match.
                if(InputIcon != null)
                {
                    InputIcon.SetVisible(value);
                }
            }
        }

        public Action OnDropdownValueChanged { get; set; }

        public int DropdownValue
        {
            get { return GetDropdown() == null ? 0 : GetDropdown().value; }
            set { if (GetDropdown() != null) GetDropdown().value = value; }
        }

        public void SetDropdownOptions(List<Option> options)
        {
            var dropdown = GetDropdown();

            dropdown.ClearOptions();
            
            List<Dropdown.OptionData> optionsList = new List<Dropdown.OptionData>();
            
            for (int i = 0; i < options.Count; ++i)
            {
                var option = options[i];
                optionsList.Add(new Dropdown.OptionData(option.Text, option.Image));
            }
            
            dropdown.AddOptions(optionsList);
            // The option list template's height is reset to 300 each time options are replaced,
            // and its width is kept.
            dropdown.template.sizeDelta = new Vector2(dropdown.template.sizeDelta.x, 300);
        }

        /// <summary>
        /// The chosen index is dropped, so listeners read DropdownValue to get it.
        /// </summary>
        private void HandleValueChanged(int value)
        {
            OnDropdownValueChanged.SafeInvoke();
        }

        private Text GetText()
        {
            if (_text == null)
            {
                var text = GetComponentInChildren<Text>();

                // The first Text found in the hierarchy is cached only when it is neither the
                // dropdown's caption nor its item text. Otherwise _text stays null, the search
                // repeats on the next call, and Text and TextColor fall back to an empty string
                // and white.
                if (text != GetDropdown().captionText && 
                    text != GetDropdown().itemText)
                    _text = text;
            }

            return _text;
        }

        public string Text
        {
            get { return GetText() == null ? string.Empty : GetText().text; }
            set { if (GetText() != null) GetText().text = value; }
        }

        public Color TextColor
        {
            get { return GetText() == null ? Color.white : GetText().color; }
            set { if (GetText() != null) GetText().color = value; }
        }

        public struct Option
        {
            public string Text;
            public Sprite Image;

            public Option(string text, Sprite image = null)
            {
                Text = text;
                Image = image;
            }
        }
    }
}
