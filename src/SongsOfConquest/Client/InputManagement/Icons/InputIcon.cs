/*
 * Shows the sprite for one binding of an input action in a UI image, and hides the image whenever
 * no sprite can be found. While enabled, the icon listens for control changes. It rebuilds its
 * visuals on enable, on each setter call and on each control change, so the glyph follows the
 * current device. A sprite is found only when an action is set, the icon is visible, an input
 * manager exists and that manager returns binding metadata for the action.
 */
using SongsOfConquest.Client.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SongsOfConquest.Client.InputManagement.Icons
{
    public class InputIcon : UIBehaviour, IControlChangeHandler
    {
        [SerializeField] private UIImage icon;
        [SerializeField] private bool _useAction;
        [SerializeField] private InputActionField _action;

        [Tooltip("If the action is a composite (f.ex. navigate with left/right/up/down) this is the index of the specific binding.")]
        [SerializeField] private int _bindingIndex;
        /// <summary>
        /// Reads as null while _useAction is off, so the serialized _action value is ignored until
        /// an action is switched on.
        /// </summary>
        private ActionReference? InputAction {
            get => _useAction ? _action.Value : null;
            set
            {
                // Setting null only turns _useAction off and leaves the previous _action value
                // stored.
                _useAction = value.HasValue;
                if (value.HasValue)
                {
                    _action.Value = value.Value;
                }
            }
        }

        private bool _isVisible = true;

        protected override void OnEnable()
        {
            base.OnEnable();
            
            // Registering here and unregistering in OnDisable limits control-change callbacks to
            // the time the icon is enabled.
            InputManagerStaticAccessUnsafe.RegisterControlChangeHandler(this, false);
            UpdateVisuals();
        }

        protected override void OnDisable()
        {
            InputManagerStaticAccessUnsafe.TryUnregisterControlChangeHandler(this);
            
            base.OnDisable();
        }

        public void SetInputAction(ActionReference? inputAction, int bindingIndex = 0)
        {
            InputAction = inputAction;
            _bindingIndex = bindingIndex;

            UpdateVisuals();
        }

        public void SetVisible(bool isVisible)
        {
            _isVisible = isVisible;
            UpdateVisuals();
        }
        
        private void UpdateVisuals()
        {
            var hasIcon = GetIconSprite(out var sprite);
            // The image object is switched off rather than left showing a stale or empty sprite.
            icon.gameObject.SetActive(hasIcon);
            if (hasIcon)
            {
                icon.Sprite = sprite;
            }
        }

        private bool GetIconSprite(out Sprite sprite)
        {
            sprite = null;
            var inputManager = InputManagerStaticAccessUnsafe.Current;
            if (!InputAction.HasValue || !_isVisible || inputManager == null)
            {
                return false;
            }

            if (!inputManager.TryGetBindingMetadata(InputAction.Value, out System.Collections.Generic.IReadOnlyList<BindingMetadata> bindings))
            {
                return false;
            }

            // _bindingIndex picks one entry from the action's binding list; for example, 1 selects
            // the second binding of a composite.
            var binding = bindings[_bindingIndex];
            sprite = binding.IconSprite;
            return sprite != null;
        }

        void IControlChangeHandler.OnControlsChanged(IInputManager inputManager)
        {
            UpdateVisuals();
        }
    }
}
