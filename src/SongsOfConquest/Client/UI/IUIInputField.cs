/*
 * A text input field built on IUIText: InputFieldValue holds the string, content and line types
 * come from InputFieldContentType and InputFieldLineType, and OnInputFieldChanged passes the field
 * itself so one handler can serve several fields.
 */
#region

using System;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUIInputField : IUIText
    {
        Action<IUIInputField> OnInputFieldChanged { get; set; }

        void ActivateInputField();

        bool Interactable { get; set; }
        
        string InputFieldValue { get; set; }
        void SetContentType(InputFieldContentType type);
        void SetLineType(InputFieldLineType type);

        bool IsFocused { get; }
    }
}
