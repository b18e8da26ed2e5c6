/*
 * Wraps a child Unity Toggle with a highlight image, an active image, a recolored container image
 * and a label. The Toggle is found and wired on the first GetToggle call, which Awake triggers
 * through ForceInitialize. Its value changes flow through HandleValueChanged to refresh the images
 * and invoke both callbacks. When a separate gamepad Selectable is assigned, selection and submit
 * come from a UISelectionProxy on it, and submit flips the Toggle. Text, colour and tooltip go to
 * the UITextMesh when one exists, and otherwise to a plain Text.
 */
using System;
using SongsOfConquest.Client.Menu.Tooltip;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SongsOfConquest.Client.UI
{
    public class UIToggle : UITransform, IUIToggle
    {
        public Image highlightImage;
        public Image activeImage;
        [Header("Toggle container")]
        public Image toggleContainerImage;
        public Color toggleContainerOnColor;
        public Color toggleContainerOffColor;

        [SerializeField] private UITextMesh _textMesh;
        [SerializeField] private Selectable _gamepadSelectable;

        private Toggle _toggle;
        private Text _text;

        private UISelectionProxy _toggleSelection;

        /// <summary>
        /// The first call searches children, including inactive ones, subscribes to the Toggle and
        /// attaches the selection proxy. Later calls return the cached Toggle, so the wiring is
        /// done once.
        /// </summary>
        private Toggle GetToggle()
        {
            if (_toggle == null)
            {
                _toggle = GetComponentInChildren<Toggle>(true);
                _toggle.onValueChanged.AddListener(HandleValueChanged);

                bool useGamepadSelection = _gamepadSelectable != null;
                // The proxy goes on the gamepad Selectable when one is assigned, and otherwise on
                // the Toggle itself.
                Selectable keyboardSelectable = useGamepadSelection ? _gamepadSelectable : _toggle;
                _toggleSelection = keyboardSelectable.gameObject.AddComponentIfMissing<UISelectionProxy>();
                _toggleSelection.OnSelect += HandleOnSelect;
                _toggleSelection.OnDeselect += HandleOnDeselect;

                // Submit is only hooked for the separate Selectable, because a Unity Toggle
                // handles submit on its own.
                if (useGamepadSelection)
                {
                    _toggleSelection.OnSubmit += HandleOnSubmit;
                }
            }

            return _toggle;
        }

        private Text GetText()
        {
            if (_text == null)
            {
                // Unlike GetToggle, this lookup skips inactive children.
                _text = GetComponentInChildren<Text>(); 
            }

            return _text;
        }

        public UITextMesh GetTextMesh()
        {
            if (_textMesh == null)
            {
                _textMesh = GetComponentInChildren<UITextMesh>();
            }

            return _textMesh;
        }

        private void Awake()
        {
            // Eager initialization matters because Text and TextColor read the _text and _textMesh
            // fields directly rather than through the lazy getters.
            ForceInitialize();
        }

        public void ForceInitialize()
        {
            // Wake up the lazy loaded components.
            GetText();
            GetTextMesh();

            // Update the toggle container.
            HandleToggleContainer(GetToggle().isOn);
        }

        #region IUIToggle
        
        public Action OnToggleValueChanged { get; set; }
        public Action<UIToggle> OnToggleValueChangedSelf { get; set; }

        public bool ToggleValue
        {
            // Setting isOn raises onValueChanged only when the value differs, which reaches
            // HandleValueChanged and the callbacks. The images are then refreshed explicitly so
            // they also match when the value was unchanged.
            get => GetToggle() != null && GetToggle().isOn;
            set
            {
                var toggle = GetToggle();
                if (toggle != null)
                {
                    toggle.isOn = value;
                    HandleActiveImage(value);
                    HandleToggleContainer(value);
                }
            }
        }

        public void SetToggleWithoutNotify(bool isOn)
        {
            // No callbacks fire, so the images are refreshed here by hand.
            GetToggle().SetIsOnWithoutNotify(isOn);
            HandleActiveImage(isOn);
            HandleToggleContainer(isOn);
        }

        private void HandleToggleContainer(bool value)
        {
            if (toggleContainerImage != null)
            {
                // The container is tinted with the on colour or the off colour; with no container
                // image assigned, nothing changes.
                toggleContainerImage.color = value ? toggleContainerOnColor : toggleContainerOffColor;
            }
        }

        public bool Interactable
        {
            get => GetToggle() != null && GetToggle().interactable;
            set
            {
                if (GetToggle() != null)
                {
                    GetToggle().interactable = value;
                }
                if (InputIcon != null)
                {
                    InputIcon.SetVisible(value);
                }
            }
        }

        public Selectable GetSelectable()
        {
            // Navigation targets the gamepad Selectable when one is assigned.
            return _gamepadSelectable != null ? _gamepadSelectable : GetToggle();
        }

        #endregion

        #region Events

        private void HandleValueChanged(bool value)
        {
            // The active image is refreshed before the callbacks run, so listeners see the visuals
            // already updated.
            HandleActiveImage(value);
            OnToggleValueChanged.SafeInvoke();
            OnToggleValueChangedSelf.SafeInvoke(this);
        }

        private void HandleActiveImage(bool value)
        {
            if(activeImage != null)
            {
                activeImage.enabled = value;
            }
            // Recoloring the container here is what keeps it in step for user clicks, which arrive
            // only through HandleValueChanged.
            HandleToggleContainer(value);
        }

        private void HandleOnSelect(UISelectionProxy proxy, BaseEventData eventData)
        {
            if (highlightImage != null)
            {
                highlightImage.enabled = true;
            }
        }

        private void HandleOnDeselect(UISelectionProxy proxy, BaseEventData eventData)
        {
             if (highlightImage != null)
            {
                highlightImage.enabled = false;
            }
        }

        private void HandleOnSubmit(UISelectionProxy proxy, BaseEventData eventData)
        {
            // _toggle is set before this handler is subscribed. Flipping isOn with notification
            // runs HandleValueChanged and both callbacks.
            _toggle.isOn = !_toggle.isOn;
        }

        /// <summary>
        /// Mouse hover shows the same highlight as selection, and OnMouseExit hides it.
        /// </summary>
        public void OnMouseEnter()
        {
            if (highlightImage != null)
            {
                highlightImage.enabled = true;
            }
        }
        
        public void OnMouseExit()
        {
            if (highlightImage != null)
            {
                highlightImage.enabled = false;
            }
        }

        #endregion

        #region IUIText

        /// <summary>
        /// Reads prefer the text mesh, and a toggle with neither component reads as empty. Writes
        /// go to every label component present.
        /// </summary>
        public string Text
        {
            get
            {
                if (_textMesh != null)
                {
                    return _textMesh.Text;
                }
                else if (_text != null)
                {
                    return _text.text;
                }
                return string.Empty;
            }
            set
            {
                if (_textMesh != null)
                {
                    _textMesh.Text = value;
                }
                if (_text != null)
                {
                    _text.text = value;
                }
            }
        }

        public Color TextColor
        {
            get
            {
                if (_textMesh != null)
                {
                    return _textMesh.color;
                }
                else if (_text != null)
                {
                    return _text.color;
                }
                // White is returned when the toggle has neither label component.
                return Color.white;
            }
            set
            {
                if (_textMesh != null)
                {
                    _textMesh.color = value;
                }
                if (_text != null)
                {
                    _text.color = value;
                }
            }
        }

        /// <summary>
        /// Kept on the label's text mesh; a toggle with only a plain Text keeps it itself.
        /// </summary>
        public override TooltipDescription Tooltip
        {
            get => _textMesh != null ? _textMesh.Tooltip : base.Tooltip;
            set
            {
                if (_textMesh != null)
                {
                    _textMesh.Tooltip = value;
                }
                else
                {
                    base.Tooltip = value;
                }
            }
        }

        #endregion
    }
}
