/*
 * Wraps a legacy Unity UI InputField found among the object's children and exposes its content
 * type, line type, focus, interactability and text through IUIInputField. The field is looked up
 * and its end-edit event hooked on first access. After that, OnInputFieldChanged is raised each
 * time editing ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SongsOfConquest.Client.UI
{
    public class UIInputField : UIText, IUIInputField
    {
        private InputField _inputField;

        /// <summary>
        /// Searches the children, including inactive ones, and caches the result. The listener is
        /// added only on the lookup that fills the cache, so it is not registered again while the
        /// cached field lives.
        /// </summary>
        private InputField GetInputField()
        {
            if (_inputField == null)
            {
                _inputField = GetComponentInChildren<InputField>(true);
                // Fires when editing ends, not on every keystroke, and passes this wrapper rather
                // than the entered text.
                _inputField.onEndEdit.AddListener(x =>
                {
                    OnInputFieldChanged.SafeInvoke(this);
                });
            }

            return _inputField;
        }

        public Action<IUIInputField> OnInputFieldChanged { get; set; }

        public void ActivateInputField()
        {
            GetInputField().ActivateInputField();
        }

        /// <summary>
        /// Maps each project enum value to the InputField.ContentType of the same name; a value
        /// outside these cases leaves the current content type unchanged.
        /// </summary>
        public void SetContentType(InputFieldContentType type)
        {
            switch (type)
            {
                case InputFieldContentType.Standard:
                    GetInputField().contentType = InputField.ContentType.Standard;
                    break;
                case InputFieldContentType.Autocorrected:
                    GetInputField().contentType = InputField.ContentType.Autocorrected;
                    break;
                case InputFieldContentType.IntegerNumber:
                    GetInputField().contentType = InputField.ContentType.IntegerNumber;
                    break;
                case InputFieldContentType.DecimalNumber:
                    GetInputField().contentType = InputField.ContentType.DecimalNumber;
                    break;
                case InputFieldContentType.Alphanumeric:
                    GetInputField().contentType = InputField.ContentType.Alphanumeric;
                    break;
                case InputFieldContentType.EmailAddress:
                    GetInputField().contentType = InputField.ContentType.EmailAddress;
                    break;
                case InputFieldContentType.Password:
                    GetInputField().contentType = InputField.ContentType.Password;
                    break;
                case InputFieldContentType.Pin:
                    GetInputField().contentType = InputField.ContentType.Pin;
                    break;
            }
        }

        /// <summary>
        /// Maps each project line type to the InputField.LineType of the same name; an unlisted
        /// value leaves the line type as it was.
        /// </summary>
        public void SetLineType(InputFieldLineType type)
        {
            switch (type)
            {
                case InputFieldLineType.SingleLine:
                    GetInputField().lineType = InputField.LineType.SingleLine;
                    break;
                case InputFieldLineType.MultiLineSubmit:
                    GetInputField().lineType = InputField.LineType.MultiLineSubmit;
                    break;
                case InputFieldLineType.MultiLineNewline:
                    GetInputField().lineType = InputField.LineType.MultiLineNewline;
                    break;
            }
        }

        /// <summary>
        /// Reads the live focus state from the InputField on every access; nothing is cached.
        /// </summary>
        public bool IsFocused => GetInputField().isFocused;

        public bool Interactable
        {
            get => GetInputField().interactable;
            set
            {
                GetInputField().interactable = value;
                // GetComponentsInChildren without includeInactive reaches only active Selectables,
                // so an inactive child keeps its old state. InputIcon visibility follows the new
                // value.
                foreach (var component in GetComponentsInChildren<Selectable>())
                {
                    component.interactable = value;
                }

                if (InputIcon != null) InputIcon.SetVisible(value);
            }
        }

        /// <summary>
        /// Writing goes through InputField.text, which raises the field's value-change event but
        /// not onEndEdit, so OnInputFieldChanged is not raised by this setter.
        /// </summary>
        public string InputFieldValue 
        { 
            get => GetInputField() == null ? string.Empty : GetInputField().text; 
            set { if (GetInputField() != null) GetInputField().text = value; } 
        }
    }
    
    /// <summary>
    /// Zenject placeholder factory for IUIInputField; the instances it creates depend on the
    /// container binding.
    /// </summary>
    public class UIInputFieldFactory : PlaceholderFactory<IUIInputField>
    {
        
    }
}
