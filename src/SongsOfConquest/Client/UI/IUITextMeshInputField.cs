/*
 * A text input field that offers its content as int, uint and float beside the raw string, with a
 * character limit and a Selectable for navigation. OnInputFieldChanged passes the field,
 * OnInputFieldChangedSimple passes nothing, and OnSubmit passes the field and a string.
 */
#region

using System;
using Unity.Mathematics;
using UnityEngine.UI;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUITextMeshInputField : IUIText, IUISelectableHolder
    {
        Action<IUITextMeshInputField> OnInputFieldChanged { get; set; }
        Action OnInputFieldChangedSimple { get; set; }
        Action<IUITextMeshInputField, string> OnSubmit { get; set; }

        void ActivateInputField();
        
        bool Focused { get; }

        bool Interactable { get; set; }
        
        string InputFieldValue { get; set; }
        /// <summary>
        /// These typed getters return plain values with no error channel, so the interface gives no
        /// way to learn that the text failed to parse.
        /// </summary>
        int InputFieldValueInt { get; set; }
        uint InputFieldValueUint { get; set; }
        float InputFieldValueFloat { get; set; }
        
        void SetContentType(InputFieldContentType type);
        void SetLineType(InputFieldLineType type);

        int CharacterLimit { get; set; }

        void Select();
    }
}
