/*
 * Builds its children in Awake: header and message texts, an input field, and two buttons that
 * each have a label child. It then starts hidden. Callers set the texts and any optional parts,
 * then call Show. Clicks run OnConfirmButtonClicked and OnCancelButtonClicked as they stand at
 * click time, so those properties can be set after Awake. Update counts a cancel timeout down in
 * scaled frame time and raises the cancel action once when it reaches zero.
 */
using System;
using SongsOfConquest.Client.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SongsOfConquest.Client
{
    /// <summary>
    /// The system popup's view: a header, a message, an optional input field and the confirm and
    /// cancel buttons, built under its own object. A cancel timeout presses cancel when it runs
    /// out.
    /// </summary>
    public class SystemPopup : MonoBehaviour, ISystemPopup
    {
        public Action OnConfirmButtonClicked { get; set; }
        public Action OnCancelButtonClicked { get; set; }

        private TMP_Text _header;
        private TMP_Text _message;
        private TMP_InputField _inputField;
        private Button _confirmButton;
        private Button _cancelButton;
        /// <summary>
        /// A negative value means no timeout is running, and Update skips the countdown.
        /// </summary>
        private float _cancelTimeLeft = -1;

        private void Awake()
        {
            _header = AddChild<TextMeshProUGUI>("Header");
            _message = AddChild<TextMeshProUGUI>("Message");
            _inputField = AddChild<TMP_InputField>("InputField");
            _confirmButton = AddButton("ConfirmButton", () => OnConfirmButtonClicked?.Invoke());
            _cancelButton = AddButton("CancelButton", () => OnCancelButtonClicked?.Invoke());
            Hide();
        }

        private T AddChild<T>(string childName) where T : Component
        {
            var child = new GameObject(childName);
            child.transform.SetParent(transform, false);
            return child.AddComponent<T>();
        }

        private Button AddButton(string childName, Action onClick)
        {
            var button = AddChild<Button>(childName);
            // The label is created under the popup and then moved under the button, so the
            // Set*Button methods find it with GetComponentInChildren.
            AddChild<TextMeshProUGUI>("Text").transform.SetParent(button.transform, false);
            button.onClick.AddListener(() => onClick());
            return button;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Also takes away the input field, the cancel button and the timeout, which each popup
        /// sets again when it wants them.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
            _inputField.gameObject.SetActive(false);
            _cancelButton.gameObject.SetActive(false);
            _cancelTimeLeft = -1;
        }

        public void SetHeader(string text)
        {
            _header.text = text;
        }

        public void SetMessage(string text)
        {
            _message.text = text;
        }

        public void SetConfirmButton(string text)
        {
            _confirmButton.GetComponentInChildren<TMP_Text>(true).text = text;
        }

        public void SetCancelButton(string text)
        {
            _cancelButton.gameObject.SetActive(true);
            _cancelButton.GetComponentInChildren<TMP_Text>(true).text = text;
        }

        public void SetInputField(string text = "", InputFieldContentType contentType = InputFieldContentType.Standard)
        {
            _inputField.gameObject.SetActive(true);
            // An enum cast converts by number, so each InputFieldContentType value becomes the TMP
            // content type with the same underlying value.
            _inputField.contentType = (TMP_InputField.ContentType)contentType;
            _inputField.text = text;
        }

        public string GetInputFieldValue()
        {
            return _inputField.text;
        }

        public void SetCancelTimeout(float countdownSeconds)
        {
            // Zero fires cancel on the next Update, while a negative value turns the timeout off.
            _cancelTimeLeft = countdownSeconds;
        }

        private void Update()
        {
            if (_cancelTimeLeft < 0)
            {
                return;
            }

            // Example: a 3 s timeout at about 0.0167 s per frame fires near the 180th frame. At a
            // time scale of 0 the countdown stops. The value is reset to -1 before invoking, so
            // the handler can start a new timeout.
            _cancelTimeLeft -= Time.deltaTime;
            if (_cancelTimeLeft <= 0)
            {
                _cancelTimeLeft = -1;
                OnCancelButtonClicked?.Invoke();
            }
        }
    }
}
