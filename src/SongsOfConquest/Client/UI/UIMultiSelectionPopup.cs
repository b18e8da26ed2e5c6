/*
 * Shows a popup of toggle rows built by cloning a hidden template row, with rows recycled through
 * a SimplePool. Callers use Clear to recycle the current rows and Add to take a row and set its
 * text, tooltip, value, interactability and change callback. Clicking the blocker button closes
 * the popup: Close sets Active to false and raises OnClosed.
 */
using System;
using Fennelia.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using IPoolable = Zenject.IPoolable;

namespace SongsOfConquest.Client.UI
{
    public class UIMultiSelectionPopup : UITransform, IUIMultiSelectionPopup
    {
        public Action OnClosed { get; set; }

        [SerializeField] 
        private GameObject _itemPrefab;

        [SerializeField]
        private Button _uiBlocker;
        
        /// <summary>
        /// Wraps one cloned row and its IUIToggle, and turns the toggle's change event into
        /// OnToggleChanged carrying the toggle's current value.
        /// </summary>
        private class Item
        {
            private readonly GameObject _gameObject;
            private readonly IUIToggle _toggle;
            public Action<bool> OnToggleChanged;

            public Item(GameObject gameObject)
            {
                _gameObject = gameObject;
                _toggle = _gameObject.GetComponentInChildren<IUIToggle>(true);
                // Subscribed once per clone for the row's whole life; reusing a row swaps only
                // OnToggleChanged.
                _toggle.OnToggleValueChanged += HandleToggleValueChanged;
            }

            public void Activate()
            {
                _gameObject.SetActive(true);
                // Moving the row to the last sibling places a freshly taken row after the rows
                // already shown, so rows appear in the order of the Add calls.
                _gameObject.transform.SetAsLastSibling();
            }
            
            public void Deactivate()
            {
                _gameObject.SetActive(false);
                // Dropping the callback here means a recycled row handed to Add again starts with
                // only the new subscriber, because Add uses +=.
                OnToggleChanged = null;
            }

            public void Destroy()
            {
                OnToggleChanged = null;
                // Clears every subscriber on the toggle, not just this row's handler, before the
                // clone is destroyed.
                _toggle.OnToggleValueChanged = null;
                UnityEngine.Object.Destroy(_gameObject);
            }

            private void HandleToggleValueChanged()
            {
                OnToggleChanged?.Invoke(_toggle.ToggleValue);
            }

            public string Text
            {
                set => _toggle.Text = value;
            }
            
            public string Tooltip
            {
                set => _toggle.SetTooltip(value);
            }

            public bool Toggle
            {
                set => _toggle.ToggleValue = value;
            }

            public bool Interactable
            {
                set => _toggle.Interactable = value;
            }
        }

        private SimplePool<Item> _itemPool;

        private void Awake()
        {
            // The pool creates, activates, deactivates and destroys rows through the four helpers
            // below.
            _itemPool = new SimplePool<Item>(ItemCreator, 0, true, ItemActivator, ItemDeactivator, ItemDestructor);
            // The prefab is a template inside the popup. It stays hidden, and ItemCreator
            // instantiates clones under the same parent, beside it.
            _itemPrefab.gameObject.SetActive(false);
            _uiBlocker.gameObject.SetActive(true);
            _uiBlocker.onClick.AddListener(Close);
        }

        private void OnDestroy()
        {
            _itemPool.Dispose();
            _uiBlocker.onClick.RemoveAllListeners();
        }

        private void Close()
        {
            Active = false;
            OnClosed?.Invoke();
        }
        
        private Item ItemCreator()
        {
            // Each clone shares the template's parent, so layout components on that parent arrange
            // the rows.
            return new Item(Instantiate(_itemPrefab, _itemPrefab.transform.parent));
        }

        private static void ItemActivator(Item item)
        {
            item.Activate();
        }
        
        private static void ItemDeactivator(Item item)
        {
            item.Deactivate();
        }
        
        private static void ItemDestructor(Item item)
        {
            item.Destroy();
        }

        public void Clear()
        {
            // Returns the current rows to the pool; ItemDeactivator is the pool's deactivate
            // callback, which hides a row and drops its callback.
            _itemPool.RecycleAll();
        }

        public void Add(string text, string tooltip, bool toggle, bool interactable, Action<bool> onToggleChanged)
        {
            // Take reuses or creates a row; through ItemActivator the row is shown and moved last
            // before its fields are set.
            var item = _itemPool.Take();
            item.Text = text;
            item.Tooltip = tooltip;
            item.Toggle = toggle;
            item.Interactable = interactable;
            // Set after the toggle value, so this callback gets only the user's changes that
            // follow Add.
            item.OnToggleChanged += onToggleChanged;
        }
    }
}
