/*
 * Runs one modal system popup at a time (a message, a yes/no question or a text prompt) and
 * returns an Async that completes when the user confirms or cancels. Each Show or Ask method
 * claims the single popup slot, shows the canvas, blocker and popup, registers input callbacks,
 * and then creates a fresh _async. The popup buttons, the blocker and those input callbacks all
 * lead to TryCompleteAsync, which frees the slot, hides the views, unregisters input and completes
 * the Async with the success flag and the input field text. A request made while a popup is open
 * gets an already-failed response, and the open popup is left in place.
 */
using System;
using Bitwave.Platform;
using JetBrains.Annotations;
using Fennelia.Utilities;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Common;
using SongsOfConquest.Common.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace SongsOfConquest.Client
{
    public class SystemPopupManager : ISystemPopups, IDisposable
    {
        private readonly ISystemPopupCanvas _canvas;
        private readonly ISystemPopupBlocker _blocker;
        private readonly ISystemPopup _popup;
        private readonly IInputManager _inputManager;
        private readonly ILocalizationHandler _localization;
        private readonly IEULAPopup _eulaPopup;
        
        /// <summary>
        /// Set by IsAlreadyShowingPopup and cleared only in TryCompleteAsync.
        /// </summary>
        private bool _isShowingPopup;

        /// <summary>
        /// Replaced by each popup shown; TryCompleteAsync completes it but does not clear it.
        /// </summary>
        private Async<AsyncResponse> _async;

        public SystemPopupManager(
            ISystemPopupCanvas canvas,
            ISystemPopupBlocker blocker,
            ISystemPopup popup,
            IInputManager inputManager,
            ILocalizationHandler localization,
            IEULAPopup eulaPopup)
        {
            _canvas = canvas;
            _blocker = blocker;
            _popup = popup;
            _inputManager = inputManager;
            _localization = localization;
            _eulaPopup = eulaPopup;

            // A click on the blocker counts as cancel.
            _blocker.OnBlockerClicked += HandleCancel;
            _popup.OnConfirmButtonClicked += HandleConfirm;
            _popup.OnCancelButtonClicked += HandleCancel;
        }

        private bool IsAlreadyShowingPopup(out Async<AsyncResponse> response)
        {
            // The response reports success only when no popup was open, and the flag is set either
            // way. Example: the first call sees false and returns false, so the caller now owns
            // the popup; a second call before it closes sees true and returns true with the failed
            // response.
            response = Async<AsyncResponse>.MakePrecompleted(
                new AsyncResponse(wasSuccess: !_isShowingPopup, "Popup already in use"));

            _isShowingPopup = true;
            return !response.Result.Success;
        }

        public Async<AsyncResponse> AskForInput(
            string message,
            string positiveButton,
            string negativeButton,
            InputLevel inputLevel = InputLevel.Popup)
        {
            return AskForInput(string.Empty, message, positiveButton, negativeButton, null, InputFieldContentType.Standard, inputLevel);
        }

        public Async<AsyncResponse> AskForInput(
            string header,
            string message,
            string positiveButton,
            string negativeButton,
            string inputTextPrepopulate = null,
            InputFieldContentType contentType = InputFieldContentType.Standard,
            InputLevel inputLevel = InputLevel.Popup)
        {
            if (IsAlreadyShowingPopup(out Async<AsyncResponse> response))
            {
                // The caller gets the failed response at once, and the popup already showing is
                // untouched.
                return response;
            }

            _canvas.Show();
            _blocker.Show();
            _popup.SetHeader(header);
            _popup.SetMessage(message);

            // With a gamepad, ExitMenu and Cancel are not bound here; the cancel button and the
            // blocker still cancel.
            if (_inputManager.CurrentInputMode != InputMode.Gamepad)
            {
                _inputManager.AddInputCallback(inputLevel, InputActions.UI.ExitMenu, HandleCancel);
                _inputManager.AddInputCallback(inputLevel, InputActions.UI.Cancel, HandleCancel);
            }

            // A null prepopulate value becomes an empty field.
            _popup.SetInputField(inputTextPrepopulate ?? "", contentType);
            _popup.SetConfirmButton(positiveButton);
            _popup.SetCancelButton(negativeButton);
            _popup.Show();

            // Completion comes later from TryCompleteAsync, through a button, the blocker or a
            // bound input action.
            _async = new Async<AsyncResponse>();
            return _async;
        }

        public Async<AsyncResponse> AskQuestion(
            string message,
            string confirmButton,
            string cancelButton,
            InputLevel inputLevel = InputLevel.Popup)
        {
            // A timeout of -1 leaves the cancel timeout unset, because only values above zero are
            // passed to the popup.
            return AskQuestion(string.Empty, message, confirmButton, cancelButton, -1, inputLevel);
        }

        public Async<bool> AcceptEULA()
        {
            // The EULA path neither checks nor sets _isShowingPopup; it shares the canvas and
            // hides it when the EULA Async completes, whatever the answer.
            _canvas.Show();
            return _eulaPopup.AcceptEULA().Then((b) =>
            {
                _canvas.Hide();
            });
        }

        public Async<AsyncResponse> AskQuestion(
            string header,
            string message,
            string confirmButton,
            string cancelButton,
            float timeoutSeconds = -1,
            InputLevel inputLevel = InputLevel.Popup)
        {
            if (IsAlreadyShowingPopup(out Async<AsyncResponse> response))
            {
                return response;
            }

            _canvas.Show();
            _blocker.Show();
            _popup.SetHeader(header);
            _popup.SetMessage(message);

            // Unlike AskForInput, Cancel is bound in every input mode, and only Confirm is skipped
            // for a gamepad.
            if (_inputManager.CurrentInputMode != InputMode.Gamepad)
            {
                _inputManager.AddInputCallback(inputLevel, InputActions.UI.Confirm, HandleConfirm);
            }
            _inputManager.AddInputCallback(inputLevel, InputActions.UI.Cancel, HandleCancel);

            _popup.SetConfirmButton(confirmButton);
            _popup.SetCancelButton(cancelButton);

            if (timeoutSeconds > 0)
            {
                // The timeout is handed to the popup; this class runs no timer.
                _popup.SetCancelTimeout(timeoutSeconds);
            }

            _popup.Show();

            _async = new Async<AsyncResponse>();
            return _async;
        }

        public Async<AsyncResponse> ShowMessage(string message, string confirmButton,
            InputLevel inputLevel = InputLevel.Popup)
        {
            return ShowMessage(string.Empty, message, confirmButton, inputLevel);
        }
        
        public Async<AsyncResponse> ShowMessage(string header, string message, string confirmButton,
            InputLevel inputLevel = InputLevel.Popup)
        {
            if (IsAlreadyShowingPopup(out Async<AsyncResponse> response))
            {
                return response;
            }

            _canvas.Show();
            _blocker.Show();
            _popup.SetHeader(header);
            _popup.SetMessage(message);

            if (_inputManager.CurrentInputMode != InputMode.Gamepad)
            {
                _inputManager.AddInputCallback(inputLevel, InputActions.UI.Confirm, HandleConfirm);
            }
            _inputManager.AddInputCallback(inputLevel, InputActions.UI.Cancel, HandleCancel);

            _popup.SetConfirmButton(confirmButton);
            // No cancel button is set, but Cancel input and the blocker still dismiss the message
            // with a failed result.
            _popup.Show();

            _async = new Async<AsyncResponse>();
            return _async;
        }

        public Async<AsyncResponse> ShowPlatformErrorException([NotNull]PlatformErrorException exception)
        {
            var error = exception.Error;

            string localizationPath = null;
            // Known file-system codes get their own text; any other error shows the generic
            // message with the error's string form as its argument.
            if (error.Is(FileSystemErrorCode.BAD_SAVE_CONTENT))
            {
                localizationPath = "Common/PlatformErrorPopup/CorruptFile";
            }
            else if (error.Is(FileSystemErrorCode.MAX_BYTES_EXCEEDED))
            {
                localizationPath = "Common/PlatformErrorPopup/NotEnoughSpace";
            }

            var popupHeader = _localization.GetText("Common/PlatformErrorPopup/Header");
            var popupMessage = localizationPath == null
                ? _localization.GetText("Common/PlatformErrorPopup/UnknownError", error.ToString())
                : _localization.GetText(localizationPath);
            var popupButton = _localization.GetText("Common/Ok");
            // This goes through ShowMessage, so while another popup is open it returns the
            // precompleted failure and the error is not shown.
            return ShowMessage(popupHeader, popupMessage, popupButton);
        }

        private void HandleConfirm()
        {
            TryCompleteAsync(wasSuccess : true);
        }

        private void HandleCancel()
        {
            TryCompleteAsync(wasSuccess : false);
        }

        private void TryCompleteAsync(bool wasSuccess)
        {
            // The slot is freed and the views are hidden before Complete, so a continuation that
            // shows another popup is not rejected as already in use.
            _isShowingPopup = false;
            // The canvas is hidden only after the blocker's hide finishes, while the popup hides
            // at once.
            _blocker.Hide().Wait(() =>
            {
                _canvas.Hide();
            });
            _popup.Hide();
            _inputManager?.Unregister(this);

            if (_async != null)
            {
                // The input field's current text is passed as the response data for every kind of
                // popup, including questions and messages.
                _async.Complete(new AsyncResponse(wasSuccess, _popup.GetInputFieldValue()));
            }
        }
        
        public void Dispose()
        {
            // Assigning null clears every handler on these events, not only this manager's.
            _blocker.OnBlockerClicked = null;
            _popup.OnConfirmButtonClicked = null;
            _popup.OnCancelButtonClicked = null;
        }
    }
}
