using SongsOfConquest.Client.UI;
using System;

namespace SongsOfConquest.Client
{
    public interface ISystemPopup
    {
        Action OnConfirmButtonClicked { get; set; }

        Action OnCancelButtonClicked { get; set; }

        void Show();

        void Hide();

        void SetHeader(string text);

        void SetMessage(string text);

        void SetConfirmButton(string text);

        void SetCancelButton(string text);

        /// <summary>
        /// Shows an input field, prefilled with the given text.
        /// </summary>
        void SetInputField(string text = "", InputFieldContentType contentType=InputFieldContentType.Standard);

        string GetInputFieldValue();

        ///<summary>
        /// Cancel the popup after a set amount of seconds
        /// </summary>
        ///<param name="countdownSeconds">Time in seconds before the popup should be cancelled</param>
        void SetCancelTimeout(float countdownSeconds);
    }
}
