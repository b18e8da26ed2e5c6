/*
 * Keeps a registry of selection layers and an ordered stack of the pushed ones, where only the top
 * layer is interactable. Layers must be registered before they are pushed. Pushing saves the
 * current top layer's EventSystem selection in its stack entry and disables that layer. Popping
 * the top layer re-enables the layer below and restores its saved selection. Each push or pop asks
 * the input manager to squelch UI events on the next tick. In gamepad mode each tick keeps
 * something selected on the top layer, falling back from the last selection to a neighbour of it
 * and then to the layer's default, and reports changes through OnSelect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Zenject;
using UnityEngine.Scripting;
using UnityEngine;
using UnityEngine.EventSystems;
using SongsOfConquest.Client.InputManagement;

namespace SongsOfConquest.Client.UI
{
    public class UISelectionLayerStack : IUISelectionLayerStack, ITickable
    {
        [Preserve]
        public UISelectionLayerStack(IInputManager inputManager)
        {
            _inputManager = inputManager;
        }

        private readonly IInputManager _inputManager;
        /// <summary>
        /// Every registered layer, whether it is on the stack or not; Register and Unregister keep
        /// this list free of duplicates.
        /// </summary>
        private readonly List<IUISelectionLayer> _layers = new List<IUISelectionLayer>(8);
        /// <summary>
        /// Pushed layers in order, with the top at the end; each entry holds the selection to
        /// restore when the layer above it is popped.
        /// </summary>
        private readonly List<StackEntry> _stack = new List<StackEntry>(8);
        /// <summary>
        /// The selection seen on the previous auto-selection tick. It is used to restore focus when
        /// the EventSystem loses it and to detect changes for OnSelect.
        /// </summary>
        private GameObject _lastSelectedGameObject;
        private UnityEngine.UI.Selectable _lastSelectable;

        /// <summary>
        /// Invoked from Tick with the new selectable, which may be null, whenever the tracked
        /// selection changes.
        /// </summary>
        public Action<UnityEngine.UI.Selectable> OnSelect { get; set; }

        public void Register(IUISelectionLayer layer)
        {
            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }

            if (_layers.Contains(layer))
            {
                throw new ArgumentException($"{layer} was already registered.", nameof(layer));
            }

            _layers.Add(layer);
            
            // Force disable interaction, registering should always result in a non-interactable state.
            layer.Interactable = false;
        }

        public void Unregister(IUISelectionLayer layer)
        {
            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }

            if (!_layers.Contains(layer))
            {
                throw new ArgumentException($"{layer} was not registered.", nameof(layer));
            }

            // Popping first means that, if this was the top layer, the layer below is re-enabled
            // and its selection restored before the layer leaves the registry.
            if (IsLayerOnStack(layer))
            {
                Pop(layer);
            }
            
            _layers.Remove(layer);
        }

        public void Push(IUISelectionLayer layer)
        {
            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }

            if (!_layers.Contains(layer))
            {
                throw new ArgumentException($"{layer} must be registered before it can be pushed onto the stack", nameof(layer));
            }

            if (IsLayerOnStack(layer))
            {
                throw new ArgumentException($"{layer} is already on stack.", nameof(layer));
            }

            // The current top layer's selection is saved, the EventSystem selection is cleared and
            // the layer is disabled. StackEntry is a struct, so the changed copy has to be written
            // back into the list.
            if (_stack.Count > 0)
            {
                var entry = _stack[_stack.Count - 1];
                entry.LastSelected = EventSystem.current.currentSelectedGameObject;
                EventSystem.current.SetSelectedGameObject(null);
                entry.Layer.Interactable = false;
                _stack[_stack.Count - 1] = entry;
            }
            
            // The new layer starts with its default selectable selected, or with nothing selected;
            // SetSelectedGameObject applies this only in gamepad mode.
            layer.Interactable = true;
            if (layer.DefaultSelectable == null) 
                SetSelectedGameObject(null);
            else
                SetSelectedGameObject(layer.DefaultSelectable.gameObject);
            // A new top entry has no saved selection; the entry is filled in only when another
            // layer is pushed over it.
            _stack.Add(new StackEntry() { LastSelected = null, Layer = layer });
            
            _inputManager.SquelchUIEventsNextTick();
        }

        public void Pop(IUISelectionLayer layer)
        {
            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }

            int layerIndex = IndexOfLayerOnStack(layer);
            if (layerIndex == -1)
            {
                throw new ArgumentException($"{layer} is not on stack.", nameof(layer));
            }
            PopLayer(layer, layerIndex);
        }

        /// <summary>
        /// Same as Pop, except it returns false instead of throwing when the layer is not on the
        /// stack.
        /// </summary>
        public bool TryPop(IUISelectionLayer layer)
        {
            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }

            int layerIndex = IndexOfLayerOnStack(layer);
            if (layerIndex == -1)
            {
                return false;
            }
            PopLayer(layer, layerIndex);
            return true;
        }

        /// <summary>
        /// Removing a layer that is not on top changes nothing else, because only removing the top
        /// changes which layer is interactive and what is selected.
        /// </summary>
        private void PopLayer(IUISelectionLayer layer, int index)
        {
            layer.Interactable = false;
            _stack.RemoveAt(index);
            
            GameObject selectionToRestore = null;

            // If we removed the top layer, we need to enable the next one, and select the correct UI element.
            bool wasTopLayer = index == _stack.Count;
            // After removal the old top index equals Count; for example, popping index 2 from
            // three entries leaves a Count of 2. If the stack is now empty (index 0), nothing is
            // re-enabled and the selection is cleared to null.
            if (wasTopLayer && index != 0)
            {
                var entry = _stack[_stack.Count - 1];
                // The newly exposed layer's saved selection, recorded when the popped layer was
                // pushed over it.
                selectionToRestore = entry.LastSelected;

                entry.Layer.Interactable = true;
            }
            
            // Popping a layer below the top leaves the current selection alone.
            if (wasTopLayer && EventSystem.current != null)
            {
                SetSelectedGameObject(selectionToRestore);
            }
            
            _inputManager.SquelchUIEventsNextTick();
        }

        public bool IsLayerOnStack(IUISelectionLayer layer)
        {
            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }
            return IndexOfLayerOnStack(layer) != -1;
        }

        /// <summary>
        /// Scans from the bottom of the stack, comparing layers by reference; returns -1 when the
        /// layer is absent.
        /// </summary>
        private int IndexOfLayerOnStack(IUISelectionLayer layer)
        {
            for (int i = 0; i < _stack.Count; ++i)
            {
                if (_stack[i].Layer == layer)
                {
                    return i;
                }
            }
            return -1;
        }

        public void Tick()
        {
            // In other input modes no automatic selection happens, and the EventSystem selection
            // stays as it is.
            if (_inputManager.CurrentInputMode == InputMode.Gamepad) 
                TickAutoSelection();
        }

        /// <summary>
        /// Every selection change the stack makes passes through here, so outside gamepad mode Push
        /// and PopLayer leave the EventSystem selection untouched.
        /// </summary>
        private void SetSelectedGameObject(GameObject newSelection)
        {
            if (_inputManager.CurrentInputMode == InputMode.Gamepad)
                EventSystem.current.SetSelectedGameObject(newSelection);
        }

        private void TickAutoSelection()
        {
            bool ValidSelectable(UnityEngine.UI.Selectable selectable)
            {
                return selectable != null && selectable.IsInteractable() && selectable.isActiveAndEnabled;
            }
            
            // Tries the Unity navigation neighbours of the last selectable in the order right,
            // left, down, up, and returns the first one that is interactable and active, or null.
            UnityEngine.UI.Selectable FindNewSelectable(UnityEngine.UI.Selectable lastSelectable)
            {
                UnityEngine.UI.Selectable newSelectable = lastSelectable.FindSelectableOnRight();
                if (ValidSelectable(newSelectable))
                {
                    return newSelectable;
                }

                newSelectable = lastSelectable.FindSelectableOnLeft();
                if (ValidSelectable(newSelectable))
                {
                    return newSelectable;
                }
                
                newSelectable = lastSelectable.FindSelectableOnDown();
                if (ValidSelectable(newSelectable))
                {
                    return newSelectable;
                }
                
                newSelectable = lastSelectable.FindSelectableOnUp();
                if (ValidSelectable(newSelectable))
                {
                    return newSelectable;
                }
                
                return null;
            }
            
            // If the event system is null or there are no layers, bail.
            if (EventSystem.current == null || _stack.Count <= 0)
            {
                return;
            }
            
            // If the event system is non-null, but the current game object is null, try to restore previous selection.
            GameObject currentSelectedObject = EventSystem.current.currentSelectedGameObject;
            UnityEngine.UI.Selectable currentSelectable = currentSelectedObject == null ? null : currentSelectedObject.GetComponent<UnityEngine.UI.Selectable>();

            // When the top layer does not require a selection, the tick only tracks the current
            // selection and fires OnSelect when it changes, without restoring or choosing
            // anything.
            if (!_stack[_stack.Count - 1].Layer.RequiresSelectable)
            {
                // don't talk, just work v.v exit early
                if (_lastSelectable != currentSelectable)
                {
                    _lastSelectable = currentSelectable;
                    _lastSelectedGameObject = currentSelectedObject;
                    OnSelect?.Invoke(currentSelectable);
                }
                return;
            }

            bool shouldRestoreSelection = false;
            // The EventSystem has nothing selected but something was selected last tick, so that
            // becomes the candidate and is marked to be reapplied.
            if (currentSelectedObject == null && _lastSelectedGameObject != null)
            {
                currentSelectedObject = _lastSelectedGameObject;
                currentSelectable = _lastSelectable;
                shouldRestoreSelection = true;
            }
            
            // If we couldn't restore a previous selection, try to automatically find a new one.
            bool newSelectionValid = currentSelectedObject != null && ValidSelectable(currentSelectable);
            // If the selection is valid, unchanged and was not just restored, there is nothing to
            // do and OnSelect is not fired.
            if (newSelectionValid && !shouldRestoreSelection && _lastSelectedGameObject == currentSelectedObject)
            {
                // 99% of frames will bail here. Everything else runs if there's no selection,
                // or it's become invalid.
                return;
            }
            
            // A candidate that is no longer valid (destroyed, disabled or non-interactable) is
            // replaced by a valid neighbour of the last selectable, when one exists.
            if (!newSelectionValid && _lastSelectable != null)
            {
                currentSelectable = FindNewSelectable(_lastSelectable);
                if (currentSelectable != null)
                {
                    currentSelectedObject = currentSelectable.gameObject;
                    newSelectionValid = shouldRestoreSelection = true;
                }
            }
            
            // Last, try to use the default for the top layer.
            if (!newSelectionValid)
            {
                UnityEngine.UI.Selectable defaultSelectable = _stack[_stack.Count - 1].Layer.DefaultSelectable;
                if (ValidSelectable(defaultSelectable))
                {
                    currentSelectable = defaultSelectable;
                    currentSelectedObject = currentSelectable.gameObject;
                    newSelectionValid = shouldRestoreSelection = true;
                }
            }

            // Only a selection chosen during this tick is pushed to the EventSystem; a selection
            // made by the user is just recorded.
            if (newSelectionValid && shouldRestoreSelection)
            {
                SetSelectedGameObject(currentSelectedObject);
            }

            // The outcome is recorded and reported even when no valid selection was found, in
            // which case it may be null.
            _lastSelectedGameObject = currentSelectedObject;
            _lastSelectable = currentSelectable;
            OnSelect?.Invoke(currentSelectable);
        }

        /// <summary>
        /// Unless ENABLE_UI_STACK_LOGGING is defined, calls to this method are removed at compile
        /// time.
        /// </summary>
        [Conditional("ENABLE_UI_STACK_LOGGING")]
        private void DebugLog(string msg, UnityEngine.Object ctx = null)
        {
            if (ctx == null)
            {
                UnityEngine.Debug.Log($"SEL_STACK: {msg}");
            }
            else
            {
                UnityEngine.Debug.Log($"SEL_STACK: {msg}", ctx);
            }
        }

        [Conditional("ENABLE_UI_STACK_LOGGING")]
        private void DebugLogIf(bool condition, string msg, UnityEngine.Object ctx = null)
        {
            if (!condition)
            {
                return;
            }
            
            if (ctx == null)
            {
                UnityEngine.Debug.Log($"SEL_STACK: {msg}");
            }
            else
            {
                UnityEngine.Debug.Log($"SEL_STACK: {msg}", ctx);
            }
        }

        /// <summary>
        /// A value type, so an entry read from _stack must be stored back after it is changed, as
        /// Push does.
        /// </summary>
        private struct StackEntry
        {
            public GameObject LastSelected;
            public IUISelectionLayer Layer;
        }
    }
}
