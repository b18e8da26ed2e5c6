/*
 * A Unity component that joins the injected selection layer stack when it awakes and leaves it
 * when it is destroyed. Awake returns early when no CanvasGroup is assigned, so such a layer is
 * never registered, pushed or unregistered. Registering makes the layer non-interactable. A layer
 * marked to push on awake is then pushed, which makes it the interactive top layer. Interactable
 * reads and writes the CanvasGroup directly, and this is how the stack turns input on and off for
 * each layer.
 */
using UnityEngine;

namespace SongsOfConquest.Client.UI
{
    public class UISelectionLayer : MonoBehaviour, IUISelectionLayer
    {
        [Tooltip("Determines if this selection layer should be pushed automatically on Awake. Only one layer should use this in a scene.")]
        [SerializeField]
        private bool _pushOnAwake;

        [Tooltip("If set this selectable will automatically become selected when the layer is pushed onto the stack.")]
        [SerializeField]
        private UnityEngine.UI.Selectable _defaultSelectable;

        [Tooltip("Used for enabling/disabling interaction when this layer is pushed/popped onto the stack. Should typically be a component on the same object as the UISelectionLayer, but does not have to be.")]
        [SerializeField]
        private CanvasGroup _canvasGroup;

        [Tooltip("Does this layer require a selectable to be selected at all times? Generally this is true, but some layers may lack a selectable (f.ex. the root layers for the adventure/battle HUDs).")]
        [SerializeField]
        private bool _requireSelectable = true;

        [Zenject.Inject]
        private IUISelectionLayerStack _layerStack;

        /// <summary>
        /// Set only after a successful Register, so OnDestroy unregisters only layers the stack
        /// knows about; Unregister throws for an unknown layer.
        /// </summary>
        private bool _registered;
        
        public UnityEngine.UI.Selectable DefaultSelectable
        {
            get { return _defaultSelectable; }
            set { _defaultSelectable = value; }
        }

        public bool Interactable
        {
            get { return _canvasGroup.interactable; }
            set { _canvasGroup.interactable = value; }
        }

        public bool RequiresSelectable
        {
            get { return _requireSelectable; }
            set { _requireSelectable = value; }
        }

        private void Awake()
        {
            if (_canvasGroup == null)
            {
                Debug.LogError($"{this} is missing a CanvasGroup.", this);
                return;
            }
            
            // Register has to come before Push, because Push throws for a layer that is not
            // registered.
            _layerStack.Register(this);
            _registered = true;

            if (_pushOnAwake)
            {
                _layerStack.Push(this);
            }
        }

        private void OnDestroy()
        {
            if (_registered)
            {
                _layerStack.Unregister(this);
                _registered = false;
            }
        }
    }
}
