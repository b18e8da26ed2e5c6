using Bitwave.Platform;
using Fennelia.Utilities;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.UI;

namespace SongsOfConquest.Client
{
    /// <summary>
    /// System popups are a global service for showing overlaid popups.
    /// </summary>
    public interface ISystemPopups
    {
        /// <summary>
        /// Asks a question to the user
        /// </summary>
        Async<AsyncResponse> ShowMessage(string message, string confirmButton, InputLevel inputLevel = InputLevel.Popup);

        /// <summary>
        /// Asks a question to the user
        /// </summary>
        Async<AsyncResponse> ShowMessage(string header, string message, string confirmButton, InputLevel inputLevel = InputLevel.Popup);

        /// <summary>
        /// Asks a question to the user
        /// </summary>
        Async<AsyncResponse> AskQuestion(string message, string positiveButton, string negativeButton, InputLevel inputLevel = InputLevel.Popup);

        /// <summary>
        /// Asks the user to accept the EULA.
        /// </summary>
        Async<bool> AcceptEULA();

        /// <summary>
        /// Asks a question to the user
        /// </summary>
        Async<AsyncResponse> AskQuestion(string header, string message, string positiveButton, string negativeButton, float countdownSeconds, InputLevel inputLevel = InputLevel.Popup);

        /// <summary>
        /// Asks the user for input
        /// </summary>
        Async<AsyncResponse> AskForInput(string message, string confirmButton, string cancelButton, InputLevel inputLevel = InputLevel.Popup);

        /// <summary>
        /// Asks the user for input
        /// Pass in a string for inputTextPrepopulate to populate input with animation
        /// </summary>
        Async<AsyncResponse> AskForInput(string header, string message, string positiveButton, string cancelButton, string inputTextPrepopulate = null, InputFieldContentType contentType = InputFieldContentType.Standard, InputLevel inputLevel = InputLevel.Popup);

        /// <summary>
        /// Shows an error dialog for a PlatformErrorException with an OK button to dismiss it.
        /// </summary>
        Async<AsyncResponse> ShowPlatformErrorException(PlatformErrorException exception);
    }
}
