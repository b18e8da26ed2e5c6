/*
 * Wraps a TextMeshPro input field behind IUITextMeshInputField and forwards its value changes and
 * submits to the public callbacks. While the field is selected outside the virtual-keyboard path,
 * a UI Cancel callback is registered with the input manager at _focusedInputLevel; it is removed
 * on deselect or disable. In gamepad mode with a supported virtual keyboard, selecting or
 * activating the field instead opens the platform keyboard asynchronously and writes its result
 * back. An optional gamepad selectable is the navigation target: its UISelectionProxy submit
 * activates the field, and submit or cancel return selection to it.
 */
using System;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.Menu.Tooltip;
using SongsOfConquest.SocialPlatforms;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

namespace SongsOfConquest.Client.UI
{
    /// <summary>
    /// Serialized per-field keyboard options that VirtualKeyboardTask copies into
    /// VirtualKeyboardArgs; SetContentType and SetLineType overwrite Type and Multiline at runtime.
    /// </summary>
    [Serializable]
    public class InputFieldVirtualKeyboardSettings
    {
        [FormerlySerializedAs("KeyboardType")]
        [Tooltip("The type of virtual keyboard to display.")]
        public VirtualKeyboardType Type;
        [Tooltip("Should this be displayed as a multi-line input field if possible?")]
        public bool Multiline;
        [Tooltip("Localized key for the title of the virtual keyboard.")]
        public string TitleKey;
    }
    
    public class UITextMeshInputField : UIText, IUITextMeshInputField
    {
        protected override bool HideIfEmpty => true;

        [FormerlySerializedAs("_selectionInputLevel")]
        [Tooltip("When the input field is selected a UI Cancel callback gets registered to eat any " +
                 "\"close window\" callbacks. This is the input level of that callback.")]
        [SerializeField]
        private InputLevel _focusedInputLevel = InputLevel.PopupInPopupUIElement;
        [Tooltip("An optional selectable which serves as the navigation target rather than the input " +
                 "field itself. When UISubmit is called on the selectable the actual input field will " +
                 "be selected. UICancel events to the InputManager will also be 'eaten' while the input " +
                 "field is selected. When the input field sends itsdeselect message the selectable is " +
                 "once again")]
        [FormerlySerializedAs("_joystickSelectable")]
        [SerializeField]
        private Selectable _gamepadSelectable;
        /// <summary>
        /// Proxy on _gamepadSelectable, fetched or added in Init. It stays null when no gamepad
        /// selectable is assigned, which is why OnEnable and OnDisable check it before subscribing
        /// or unsubscribing.
        /// </summary>
        private UISelectionProxy _gamepadSelectionProxy;
        
        [SerializeField]
        public InputFieldVirtualKeyboardSettings VirtualKeyboardSettings;

        [SerializeField]
        private UITextMesh _labelText;

        /// <summary>
        /// True while the TMP field has focus or while ControlUIInput is set, that is, between a
        /// select outside the virtual-keyboard path and the matching deselect or disable.
        /// </summary>
        public bool Focused => _inputField.isFocused || ControlUIInput;

        [InjectOptional] private IInputManager _inputManager;
        [InjectOptional] private IVirtualKeyboard _virtualKeyboard;
        [InjectOptional] private ILocalizationManager _localizationManager;

        
        private bool _controlUIInput = false;
        /// <summary>
        /// Set while a virtual keyboard request is pending, so another select or activate during
        /// that time does not open a second keyboard.
        /// </summary>
        private bool _showingVirtualKeyboard = false;

        
        private TMP_InputField _inputField;

        /// <summary>
        /// Finds the TMP_InputField among the children, including inactive ones, on first use and
        /// hooks its events there; later calls return the cached field.
        /// </summary>
        private TMP_InputField GetInputField()
        {
            if (_inputField == null)
            {
                _inputField = GetComponentInChildren<TMP_InputField>(true);

                // Raised on every text change, including assignments through the text property,
                // but not by SetTextWithoutNotify.
                _inputField.onValueChanged.AddListener(x =>
                {
                    OnInputFieldChanged?.Invoke(this);
                    OnInputFieldChangedSimple?.Invoke();
                });
                
                // Only one submit route is hooked. Where a soft keyboard is used, OnSubmit comes
                // from the keyboard reaching Done; otherwise it comes from the field's onSubmit
                // event.
                if (TouchScreenKeyboard.isSupported && !_inputField.shouldHideSoftKeyboard)
                {
                    // Add this callback so we can close out our soft keyboard on mobile devices.
                    _inputField.onTouchScreenKeyboardStatusChanged.AddListener(HandleInputFieldSoftKeyboardStatusChanged);
                }
                else
                {
                    _inputField.onSubmit.AddListener(HandleInputFieldSubmit);
                }

            }
            
            return _inputField;
        }

        public override UITextMesh GetTextMeshPro()
        {
            // An assigned _labelText takes precedence over the base lookup, so the Tooltip
            // property below reads and writes the label.
            return _labelText != null ? _labelText : base.GetTextMeshPro();
        }

        public Action<IUITextMeshInputField> OnInputFieldChanged { get; set; }
        public Action OnInputFieldChangedSimple { get; set; }
        public Action<IUITextMeshInputField,string> OnSubmit { get; set; }

        public Selectable GetSelectable()
        {
            // The target for navigation and reselection: the gamepad selectable when one is
            // assigned, otherwise the field itself.
            return _gamepadSelectable != null ? _gamepadSelectable : GetInputField();
        }

        private bool ControlUIInput
        {
            get => _controlUIInput;
            set
            {
                if (value == _controlUIInput)
                {
                    // No change, bail out
                    return;
                }

                // Registering only on a false-to-true change keeps HandleUICancel from being added
                // twice; false unregisters this object from the input manager. With no input
                // manager injected, only the flag changes.
                _controlUIInput = value;
                
                if (_controlUIInput)
                {
                    _inputManager?.AddInputCallback(_focusedInputLevel, InputActions.UI.Cancel, HandleUICancel);
                }
                else
                {
                    _inputManager?.Unregister(this);
                }
            }
        }

        private void HandleUICancel()
        {
            // This callback is registered only when _inputManager is non-null, which is why it is
            // used unguarded here. The bound Cancel button is squelched until the frame ends.
            _inputManager.SquelchBoundButtonUntilEndOfFrame(InputActions.UI.Cancel);
            // In gamepad mode, cancel leaves the field by selecting the gamepad selectable. That
            // raises onDeselect, which clears ControlUIInput and unregisters this callback.
            if (_inputField.isFocused && _inputManager.CurrentInputMode == InputMode.Gamepad && _gamepadSelectable != null && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(_gamepadSelectable.gameObject);
            }
        }

        protected override void Init()
        {
            base.Init();
            
            // This is a multi-line block to keep ReSharper from making this a ?.
            if (_gamepadSelectable != null)
            {
                // Reuses a UISelectionProxy already on the gamepad selectable or adds one, so that
                // its submit can be routed to ActivateInputField.
                _gamepadSelectionProxy = _gamepadSelectable.GetComponent<UISelectionProxy>();
                if (_gamepadSelectionProxy == null)
                {
                    _gamepadSelectionProxy = _gamepadSelectable.gameObject.AddComponent<UISelectionProxy>();
                }
            }
            
        }

        protected void OnEnable()
        {
            // Listeners added here are removed in OnDisable, so a disabled field neither tracks
            // selection nor reacts to proxy submits.
            GetInputField().onSelect.AddListener(HandleInputFieldSelect);
            GetInputField().onDeselect.AddListener(HandleInputFieldDeselect);
            
            if (_gamepadSelectionProxy != null)
            {
                _gamepadSelectionProxy.OnSubmit += HandleGamepadSubmit;
            }
        }

        protected void OnDisable()
        {
            GetInputField().onSelect.RemoveListener(HandleInputFieldSelect);
            GetInputField().onDeselect.RemoveListener(HandleInputFieldDeselect);
            // Clearing the flag unregisters the cancel callback in case the field is disabled
            // while it is still selected.
            ControlUIInput = false;
            
            if (_gamepadSelectionProxy != null)
            {
                _gamepadSelectionProxy.OnSubmit -= HandleGamepadSubmit;
            }
        }
        
        private void HandleInputFieldSoftKeyboardStatusChanged(TouchScreenKeyboard.Status status)
        {
            // Only Done submits; other statuses, such as Canceled, do not raise OnSubmit.
            if (status == TouchScreenKeyboard.Status.Done)
            {
                HandleInputFieldSubmit(_inputField.text);
            }
        }

        private void HandleInputFieldSubmit(string text)
        {
            // In gamepad mode, selection returns to the gamepad selectable before subscribers see
            // the submit.
            if (_inputManager?.CurrentInputMode == InputMode.Gamepad && _gamepadSelectable != null && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(_gamepadSelectable.gameObject);
            }
            OnSubmit?.Invoke(this, text);
        }

        private void HandleInputFieldSelect(string text)
        {
            // With a supported virtual keyboard in gamepad mode, the platform keyboard does the
            // editing and no cancel callback is registered; otherwise the field takes over UI
            // Cancel while it is selected.
            if (_virtualKeyboard?.Supported == true && _inputManager?.CurrentInputMode == InputMode.Gamepad)
            {
                // Runs fire-and-forget with a token that is cancelled when this object is
                // destroyed.
                VirtualKeyboardTask(this.GetCancellationTokenOnDestroy()).Forget();
            }
            else
            {
                ControlUIInput = true;
            }
        }

        private void HandleInputFieldDeselect(string text)
        {
            ControlUIInput = false;
        }
        
        private void HandleGamepadSubmit(UISelectionProxy proxy, BaseEventData eventData)
        {
            ActivateInputField();
        }

        private async UniTask VirtualKeyboardTask(CancellationToken cancellationToken)
        {
            // Repeated select or activate calls are ignored while a keyboard opened by this field
            // is still pending.
            if (_showingVirtualKeyboard)
            {
                return;
            }

            _showingVirtualKeyboard = true;
            var inputField = GetInputField();
            // The title is localized only when a key is set and is null otherwise; placeholder
            // text is passed only when the placeholder is a TMP_Text.
            var title = string.IsNullOrEmpty(VirtualKeyboardSettings.TitleKey) ? null : _localizationManager.Localize(VirtualKeyboardSettings.TitleKey);
            var placeholder = (inputField.placeholder as TMP_Text)?.text;

            // MaxLength takes CharacterLimit as it is, including TMP's 0, which means no limit.
            var result = await _virtualKeyboard.ShowVirtualKeyboard(new VirtualKeyboardArgs()
            {
                Type = VirtualKeyboardSettings.Type,
                Multiline = VirtualKeyboardSettings.Multiline,
                Title = title,
                Text = inputField.text,
                Placeholder = placeholder,
                Language = _localizationManager.CurrentLanguage,
                MaxLength = CharacterLimit
            }, cancellationToken);

            // Assigning text raises onValueChanged, so OnInputFieldChanged and
            // OnInputFieldChangedSimple fire with the keyboard's result.
            inputField.text = result;
            
            // The flag is cleared before the reselect below, so a select that follows can open the
            // keyboard again.
            _showingVirtualKeyboard = false;

            // Select our input field once more to reopen the virtual keyboard
            GetSelectable().Select();
        }

        public void ActivateInputField()
        {
            // Same branch as HandleInputFieldSelect: gamepad mode with a supported virtual
            // keyboard opens the keyboard; otherwise the TMP field is activated for in-place
            // editing.
            if (_virtualKeyboard?.Supported == true && _inputManager?.CurrentInputMode == InputMode.Gamepad)
            {
                VirtualKeyboardTask(this.GetCancellationTokenOnDestroy()).Forget();
            }
            else
            {
                GetInputField().ActivateInputField();
            }
        }

        public void SetContentType(InputFieldContentType type)
        {
            // A value outside the listed cases keeps the field's current content type.
            var contentType = type switch
            {
                InputFieldContentType.Standard => TMP_InputField.ContentType.Standard,
                InputFieldContentType.Autocorrected => TMP_InputField.ContentType.Autocorrected,
                InputFieldContentType.IntegerNumber => TMP_InputField.ContentType.IntegerNumber,
                InputFieldContentType.DecimalNumber => TMP_InputField.ContentType.DecimalNumber,
                InputFieldContentType.Alphanumeric => TMP_InputField.ContentType.Alphanumeric,
                InputFieldContentType.EmailAddress => TMP_InputField.ContentType.EmailAddress,
                InputFieldContentType.Password => TMP_InputField.ContentType.Password,
                InputFieldContentType.Pin => TMP_InputField.ContentType.Pin,
                _ => GetInputField().contentType
            };

            // The keyboard type is derived from the resolved content type. For example, Pin or
            // IntegerNumber give NumbersAndPunctuation, while Alphanumeric or Standard fall
            // through to Default.
            VirtualKeyboardSettings.Type = contentType switch
            {
                TMP_InputField.ContentType.IntegerNumber => VirtualKeyboardType.NumbersAndPunctuation,
                TMP_InputField.ContentType.DecimalNumber => VirtualKeyboardType.NumbersAndPunctuation,
                TMP_InputField.ContentType.EmailAddress => VirtualKeyboardType.Email,
                TMP_InputField.ContentType.Password => VirtualKeyboardType.Password,
                TMP_InputField.ContentType.Pin => VirtualKeyboardType.NumbersAndPunctuation,
                _ => VirtualKeyboardType.Default
            };
            
            GetInputField().contentType = contentType;
        }

        public void SetLineType(InputFieldLineType type)
        {
            var lineType = type switch
            {
                InputFieldLineType.SingleLine => TMP_InputField.LineType.SingleLine,
                InputFieldLineType.MultiLineSubmit => TMP_InputField.LineType.MultiLineSubmit,
                InputFieldLineType.MultiLineNewline => TMP_InputField.LineType.MultiLineNewline,
                _ => GetInputField().lineType
            };

            // Both multi-line types set Multiline. An unlisted value keeps the current line type
            // but still counts as multi-line here.
            VirtualKeyboardSettings.Multiline = type != InputFieldLineType.SingleLine;
            GetInputField().lineType = lineType;
        }

        /// <summary>
        /// Also passed as MaxLength to the virtual keyboard.
        /// </summary>
        public int CharacterLimit
        {
            get => GetInputField().characterLimit;
            set => GetInputField().characterLimit = value;
        }

        public void Select()
        {
            GetInputField().Select();
        }
        
        public bool Interactable
        {
            get => GetInputField().interactable;
            set
            {
                GetInputField().interactable = value;
                // GetComponentsInChildren without includeInactive reaches only active Selectables,
                // so inactive children keep their old state. InputIcon visibility follows the new
                // value.
                foreach (var component in GetComponentsInChildren<Selectable>())
                {
                    component.interactable = value;
                }

                if (InputIcon != null) InputIcon.SetVisible(value);
            }
        }

        public string InputFieldValue 
        { 
            get => GetInputField() == null ? string.Empty : GetInputField().text; 
            set { if (GetInputField() != null) GetInputField().text = value; } 
        }

        /// <summary>
        /// Text that does not parse reads as 0; for example, "12a" or empty text both give 0.
        /// </summary>
        public int InputFieldValueInt
        {
            get => int.TryParse(GetInputField().text, out var result) ? result : 0;
            set => GetInputField().text = value.ToString();
        }

        /// <summary>
        /// Negative text such as "-5" does not parse as uint and reads as 0.
        /// </summary>
        public uint InputFieldValueUint
        {
            get => uint.TryParse(GetInputField().text, out var result) ? result : 0;
            set => GetInputField().text = value.ToString();
        }

        /// <summary>
        /// Both the parse and ToString use the current culture, so the decimal separator follows
        /// the user's locale.
        /// </summary>
        public float InputFieldValueFloat
        {
            get => float.TryParse(GetInputField().text, out var result) ? result : 0;
            set => GetInputField().text = value.ToString();
        }

        public void SetTextWithoutNotify(string text)
        {
            // Changes the text without raising onValueChanged, so neither change callback fires.
            GetInputField().SetTextWithoutNotify(text);
        }

        public override TooltipDescription Tooltip
        {
            // The tooltip is stored on the label returned by GetTextMeshPro; without one, the
            // getter returns null and the setter does nothing.
            get => GetTextMeshPro() != null ? GetTextMeshPro().Tooltip : null;
            set
            {
                if (GetTextMeshPro() != null)
                {
                    GetTextMeshPro().Tooltip = value;
                }
            }
        }

        public override void Dispose()
        {
            // Clearing the callbacks before base disposal stops earlier subscribers from being
            // called if this instance is used again.
            OnSubmit = null;
            OnInputFieldChanged = null;
            OnInputFieldChangedSimple  = null;
            base.Dispose();
        }
    }

    /// <summary>
    /// Zenject placeholder factory for IUITextMeshInputField; the instances it creates depend on
    /// the container binding.
    /// </summary>
    public class UITextMeshInputFieldFactory : PlaceholderFactory<IUITextMeshInputField>
    {
        
    }
}
