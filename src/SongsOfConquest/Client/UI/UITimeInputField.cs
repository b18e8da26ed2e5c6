/*
 * Edits a duration as minutes and seconds through two keyboard text fields, plus a gamepad slider
 * whose steps are IncrementSeconds long and a localized label. Typing in either field raises
 * OnInputFieldChanged. Setting MinutesValue, SecondsValue or SetTotalSeconds moves the slider
 * without firing its listener, while moving the slider rewrites both fields and the label. The
 * slider conversions depend on IncrementSeconds, and only SetSliderValues sets it. Init subscribes
 * the listeners and registers for control-scheme changes, and Dispose removes each of them again.
 */
using System;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.Menu.Tooltip;
using SongsOfConquest.Common.Localization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Fennelia.Utilities;

namespace SongsOfConquest.Client.UI
{
    public class UITimeInputField : UIText, IUITimeInputField, IControlChangeHandler
    {
        [Header("Keyboard")]
        [SerializeField] private UITextMeshInputField _minutesInputfield;
        [SerializeField] private UITextMeshInputField _secondsInputfield;

        [Header("Gamepad")]
        [SerializeField] private Slider _gamepadSlider;
        [SerializeField] private UITextMesh _gamepadLabel;

        [Inject]
        private ILocalizationHandler _localization;

        [Inject]
        private IAsyncTaskProcessor _taskProcessor;

        /// <summary>
        /// Text that does not parse as an int, such as an empty field, reads as 0. The setter
        /// writes the field and then resyncs the slider and the label from both fields.
        /// </summary>
        public int MinutesValue
        {
            get
            {
                if (!int.TryParse(_minutesInputfield.InputFieldValue, out int minutes))
                {
                    return 0;
                }
                return minutes;
            }
            set
            {
                _minutesInputfield.InputFieldValue = value.ToString();
                RefreshSliderValue();
            }
        }

        public int SecondsValue
        {
            get
            {
                if (!int.TryParse(_secondsInputfield.InputFieldValue, out int seconds))
                {
                    return 0;
                }
                return seconds;
            }
            set
            {
                _secondsInputfield.InputFieldValue = value.ToString();
                RefreshSliderValue();
            }
        }

        public int IncrementSeconds { get; private set; }
        /// <summary>
        /// Converts slider steps back to seconds; for example, a maxValue of 20 with
        /// IncrementSeconds 30 gives 600.
        /// </summary>
        public int SliderMaxSeconds => Mathf.RoundToInt(_gamepadSlider.maxValue * IncrementSeconds);

        /// <summary>
        /// With incrementSeconds 30 and maxSeconds 3600, maxValue becomes 120. A current value of
        /// 2:15 (135 s) then places the slider at (135 + 15) / 30 = 5.
        /// </summary>
        public void SetSliderValues(int incrementSeconds, int maxSeconds)
        {
            IncrementSeconds = incrementSeconds;
            _gamepadSlider.maxValue = Mathf.RoundToInt((float)maxSeconds / incrementSeconds);
            // SetValueWithoutNotify keeps HandleSliderChanged from rewriting the fields the value
            // was just read from.
            _gamepadSlider.SetValueWithoutNotify(SecondsToSliderValue((MinutesValue * 60) + SecondsValue));
        }

        public Action<IUITimeInputField> OnInputFieldChanged { get; set; }

        protected override void Init()
        {
            base.Init();
            _minutesInputfield.OnInputFieldChanged += HandleInputChanged;
            _secondsInputfield.OnInputFieldChanged += HandleInputChanged;
            _gamepadSlider.onValueChanged.AddListener(HandleSliderChanged);
            // These bounds hold until SetSliderValues replaces maxValue.
            _gamepadSlider.minValue = 0;
            _gamepadSlider.maxValue = 60;
            InputManagerStaticAccessUnsafe.RegisterControlChangeHandler(this, false);
        }

        public override void Dispose()
        {
            base.Dispose();
            _minutesInputfield.OnInputFieldChanged -= HandleInputChanged;
            _secondsInputfield.OnInputFieldChanged -= HandleInputChanged;
            _gamepadSlider.onValueChanged.RemoveListener(HandleSliderChanged);
            InputManagerStaticAccessUnsafe.TryUnregisterControlChangeHandler(this);
        }

        private void HandleInputChanged(IUITextMeshInputField inputField)
        {
            OnInputFieldChanged.SafeInvoke(this);
        }

        public bool Interactable
        {
            get => _minutesInputfield.Interactable;
            set
            {
                _minutesInputfield.Interactable = value;
                _secondsInputfield.Interactable = value;
                // This also covers the slider and any other Selectable below this object, so
                // gamepad input is switched off along with the text fields.
                foreach (Selectable selectable in GetComponentsInChildren<Selectable>())
                {
                    selectable.interactable = value;
                }
                if (InputIcon != null)
                {
                    InputIcon.SetVisible(value);
                }
            }
        }

        /// <summary>
        /// For example, 125 writes "2" and "05" to the fields and the label. The slider moves
        /// silently, so no change callback fires from here.
        /// </summary>
        public void SetTotalSeconds(int totalSeconds)
        {
            var (minutes, seconds) = SplitTimeForDisplay(totalSeconds);
            _minutesInputfield.InputFieldValue = minutes;
            _secondsInputfield.InputFieldValue = seconds;
            int sliderValue = SecondsToSliderValue(totalSeconds);
            _gamepadSlider.SetValueWithoutNotify(sliderValue);
            RefreshGamepadValueLabel(minutes, seconds);
        }

        /// <summary>
        /// Rounds to the nearest step, with halves rounding up. With IncrementSeconds 30, 44 s
        /// gives (44 + 15) / 30 = 1.96, which truncates to step 1, while 45 s gives exactly step 2.
        /// </summary>
        private int SecondsToSliderValue(int totalSeconds)
        {
            return (int)((totalSeconds + (IncrementSeconds / 2f)) / IncrementSeconds);
        }

        private (string minutes, string seconds) SplitTimeForDisplay(int totalInSeconds)
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(totalInSeconds);
            // Flooring TotalMinutes keeps durations past an hour in minutes: 3725 s shows as "62"
            // and "05" rather than wrapping at 60.
            string minutes = ((int)Math.Floor(timeSpan.TotalMinutes)).ToString();
            string seconds = timeSpan.Seconds.ToString("D2");
            return (minutes, seconds);
        }

        private void HandleSliderChanged(float value)
        {
            // The float value is rounded to a whole step first. For example, step 7 at 30 s per
            // step is 210 s, giving 3 and 30. Seconds here are not zero-padded, so 65 s gives "1"
            // and "5".
            int valueInSeconds = Mathf.RoundToInt(value) * IncrementSeconds;
            int minutes = valueInSeconds / 60;
            int seconds = valueInSeconds % 60;
            string minutesStr = minutes.ToString();
            string secondsStr = seconds.ToString();
            
            RefreshGamepadValueLabel(minutesStr, secondsStr);

            _minutesInputfield.InputFieldValue = minutesStr;
            _secondsInputfield.InputFieldValue = secondsStr;
        }

        private void RefreshSliderValue()
        {
            int totalSeconds = (MinutesValue * 60) + SecondsValue;
            int sliderValue = SecondsToSliderValue(totalSeconds);
            _gamepadSlider.SetValueWithoutNotify(sliderValue);
            // The label shows the field text as typed, not a normalized form of it.
            RefreshGamepadValueLabel(_minutesInputfield.InputFieldValue, _secondsInputfield.InputFieldValue);
        }

        private void RefreshGamepadValueLabel(string minutes, string seconds)
        {
            _gamepadLabel.Text = _localization.GetText("Lobby/MapSettings/MinutesSeconds.Gamepad", minutes, seconds);
        }

        public override TooltipDescription Tooltip
        {
            // The tooltip lives on the component GetTextMeshPro returns. Without one, the getter
            // gives null and setting does nothing.
            get => GetTextMeshPro() != null ? GetTextMeshPro().Tooltip : null;
            set
            {
                if (GetTextMeshPro() != null)
                {
                    GetTextMeshPro().Tooltip = value;
                }
            }
        }

        public Selectable GetSelectable()
        {
            return GetComponent<Selectable>();
        }

        public void OnControlsChanged(IInputManager inputManager)
        {
            // Only a switch into gamepad mode refreshes the slider, and the refresh waits one
            // frame.
            if (inputManager.CurrentInputMode == InputMode.Gamepad)
            {
                // Slider is enabled / disabled in the UI so it won't take effect until we re-enable the UI object.
                _taskProcessor.WaitForNextFrame(1).Wait(RefreshSliderValue);
            }
        }
    }
}
