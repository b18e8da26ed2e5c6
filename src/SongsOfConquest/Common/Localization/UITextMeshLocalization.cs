/*
 * Keeps the sibling UITextMesh showing the translation of a key, optionally prefixed by a sprite
 * tag for an input binding's icon. The text is rebuilt on enable, on each language change and on
 * each controls change, and enable and disable register and unregister those callbacks as a pair.
 * If no localization handler exists when the component is enabled, it does not subscribe to
 * language changes and RefreshTranslation leaves the text alone.
 */
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.UI;
using System.Collections.Generic;
using UnityEngine;

namespace SongsOfConquest.Common.Localization
{
    [RequireComponent(typeof(UITextMesh))]
    public class UITextMeshLocalization : MonoBehaviour, IControlChangeHandler
    {
        [SerializeField]
        private string _localizationKey;

        [SerializeField]
        private bool _usePrependInputIcon = false;

        [SerializeField, Tooltip("Prepends the localized text with an input icon.")]
        private InputActionField _prependInputIcon;

        [SerializeField, Tooltip("If the prepended input action is a composite (f.ex. navigate with left/right/up/down) this is the index of the specific binding.")]
        private int _bindingIndex = 0;

        private UITextMesh _uiTextMesh;

        private void Awake()
        {
            // Cached once; RequireComponent guarantees the UITextMesh exists on the same object.
            _uiTextMesh = GetComponent<UITextMesh>();
        }

        private void OnEnable()
        {
            if (GlobalLocalizationVariables.LocalizationHandler != null)
                GlobalLocalizationVariables.LocalizationHandler.OnLanguageChanged += RefreshTranslation;

            InputManagerStaticAccessUnsafe.RegisterControlChangeHandler(this, false);

            // Refreshes at once, so text is correct even if the language or controls changed while
            // the component was disabled.
            RefreshTranslation();
        }

        private void OnDisable()
        {
            InputManagerStaticAccessUnsafe.TryUnregisterControlChangeHandler(this);

            if (GlobalLocalizationVariables.LocalizationHandler != null)
                GlobalLocalizationVariables.LocalizationHandler.OnLanguageChanged -= RefreshTranslation;
        }

        void IControlChangeHandler.OnControlsChanged(IInputManager inputManager)
        {
            // Rebuilding on a controls change keeps the prefixed icon in step with the current
            // bindings.
            RefreshTranslation();
        }

        private void RefreshTranslation()
        {
            // With no handler or a blank key, the existing text is left untouched rather than
            // cleared.
            if (GlobalLocalizationVariables.LocalizationHandler != null
                && !string.IsNullOrWhiteSpace(_localizationKey))
            {
                string localizedText = GlobalLocalizationVariables.LocalizationHandler.GetText(_localizationKey);

                string inputSpriteText = GetPrependedIconTag();

                // Without an icon tag the result is just the translation; with one it is the tag,
                // a space, then the translation.
                _uiTextMesh.Text = inputSpriteText == null ? localizedText : $"{inputSpriteText} {localizedText}";
            }
        }

        /// <summary>
        /// Returns null when the icon is turned off, there is no input manager, the action has no
        /// binding metadata, or the chosen binding has no icon sprite name. A null here means
        /// RefreshTranslation writes the plain translation.
        /// </summary>
        private string GetPrependedIconTag()
        {
            var inputManager = InputManagerStaticAccessUnsafe.Current;

            if (!_usePrependInputIcon || inputManager == null)
                return null;

            if (!inputManager.TryGetBindingMetadata(_prependInputIcon.Value, out IReadOnlyList<BindingMetadata> metadata))
                return null;

            // _bindingIndex must lie within the metadata list; for a non-composite action only
            // index 0 exists.
            var binding = metadata[_bindingIndex];

            return binding.IconSpriteName == null ? null : UIStringCache.GetSpriteTag(binding.IconSpriteName);
        }
    }
}
