/*
 * Wraps a TextMeshPro dropdown found among its children, adding per-option tooltips, a search
 * filter over the open list, gamepad selection and a guard on the Cancel input. SetDropdownOptions
 * fills the options and a parallel tooltip array. When the list opens, reporter components on each
 * row and on the search field call HandleDropdownItemAdded and HandleSearchInputFieldAdded, which
 * attach tooltips and record each row so typed text can hide and restack rows. Opening through
 * Show or a submit sets BlockCancelInput, which holds Cancel until the list closes, a value is
 * picked, Cancel is pressed or the component is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using SongsOfConquest.Client.Audio;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.Menu.Tooltip;
using SongsOfConquest.Common.Details;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace SongsOfConquest.Client.UI
{
    public class UITextMeshDropdown : UITransform, IUITextMeshDropdown
    {
        [SerializeField, Tooltip("forces wider size on small dropdowns")]
        private bool _forceWideDropdown = true;
        
        private UITextMesh _text;
        private TMP_Dropdown _dropdown;

        private bool _blockCancelInput = false;
        private Coroutine _unblockInputRoutine;
        /// <summary>
        /// Keyed by option index. Each entry holds the row's text, its RectTransform and whether
        /// the search filter shows it, and the map is cleared whenever options are replaced.
        /// </summary>
        private Dictionary<int, ItemMap> _itemMap = new Dictionary<int, ItemMap>();

        private IUITextMeshInputField _currentSearchField;

        [Inject]
        private IInputManager _inputManager;
        
        [SerializeField]
        private Selectable _gamepadSelectable;

        /// <summary>
        /// One entry per option, in option order, built by SetDropdownOptions; it is null until
        /// then.
        /// </summary>
        private IDetails[] _tooltipMap;

        private TMP_Dropdown GetDropdown()
        {
            // Everything below runs only on the first call, since the dropdown is then cached, so
            // listeners and proxies are not added twice. Inactive children are searched too.
            if (_dropdown != null) return _dropdown;
            _dropdown = GetComponentInChildren<TMP_Dropdown>(true);

            _dropdown.onValueChanged.AddListener(HandleValueChanged);

            var proxy = _dropdown.GetComponent<UISelectionProxy>();

            if (!proxy)
                proxy = _dropdown.gameObject.AddComponent<UISelectionProxy>();

            proxy.OnSelect += HandleOnDropdownSelect;

            // hack to make dropdown controller navigation work
            var submitSelectable = _gamepadSelectable != null ? _gamepadSelectable : _dropdown;

            // Submit is hooked on the gamepad selectable when one is set, and on the dropdown
            // itself otherwise. In the second case one proxy carries both the select and submit
            // handlers.
            var submitProxy = submitSelectable.GetComponent<UISelectionProxy>();

            if (!submitProxy)
                submitProxy = submitSelectable.gameObject.AddComponent<UISelectionProxy>();

            submitProxy.OnSubmit += HandleOnSubmit;

            return _dropdown;
        }

        public Selectable GetSelectable()
        {
            if (_gamepadSelectable != null)
                return _gamepadSelectable;

            return GetDropdown();
        }

        public Action OnDropdownValueChanged { get; set; }

        public int DropdownValue
        {
            get { return GetDropdown() == null ? 0 : GetDropdown().value; }
            set { if (GetDropdown() != null) GetDropdown().value = value; }
        }

        public void SetDropdownOptions(List<Option> options)
        {
            // Old entries are dropped first because their index keys refer to the previous
            // options.
            _itemMap.Clear();
            var dropdown = GetDropdown();

            dropdown.ClearOptions();

            List<TMP_Dropdown.OptionData> optionsList = new List<TMP_Dropdown.OptionData>();

            for (int i = 0; i < options.Count; ++i)
            {
                var option = options[i];
                optionsList.Add(new TMP_Dropdown.OptionData(option.Text, option.Image));
            }

            dropdown.AddOptions(optionsList);

            // An explicit details instance wins over the plain tooltip string: options [A with
            // details D, B with tooltip "x"] give [D, PlainTextDetails "x"].
            _tooltipMap = options
                .Select(x =>
                {
                    IDetails ret;

                    if (x.TooltipDetailsInstance != null)
                        ret = x.TooltipDetailsInstance;
                    else
                    {
                        ret = new PlainTextDetails() { Text = x.Tooltip };
                    }
                    
                    return ret;
                })
                .ToArray();
        }

        public void HandleDropdownItemAdded(int siblingIndex, IUITransform itemTransform)
        {
            // Rows reported before options were set, the first sibling (index -1) and indexes past
            // the options are ignored. Once _tooltipMap is set, GetDropdown has already run, so
            // _dropdown below is not null.
            if (siblingIndex < 0) return;
            if (_tooltipMap == null) return;
            if (siblingIndex >= _tooltipMap.Length) return;

            itemTransform.SetDetails(_tooltipMap[siblingIndex]);

            var text = _dropdown.options[siblingIndex].text;
            // The recorded transform is the parent of the reported item's transform, and it is the
            // one the search filter moves and hides.
            var rectTransform = itemTransform.MonoTransform.parent.GetComponent<RectTransform>();

            if (_itemMap.ContainsKey(siblingIndex))
            {
                _itemMap[siblingIndex].Text = text;
                _itemMap[siblingIndex].Transform = rectTransform;
                _itemMap[siblingIndex].ShouldBeVisible = true;
                return;
            }
            
            _itemMap.Add(key: siblingIndex, 
                value: new ItemMap()
                {
                    Text = text,
                    Transform = rectTransform,
                    ShouldBeVisible = true
                });
        }

        public void HandleSearchInputFieldAdded(IUITextMeshInputField inputField)
        {
            inputField.Interactable = true;
            inputField.OnInputFieldChanged += HandleSearchFieldChanged;
            _currentSearchField = inputField;
            // Focus is given 0.025 seconds later through Invoke, which finds GiveSearchFocus by
            // its string name, so the two names must stay in sync.
            Invoke("GiveSearchFocus", 0.025f);
        }

        void GiveSearchFocus()
        {
            _currentSearchField.Select();
        }

        void HandleSearchFieldChanged(IUITextMeshInputField inputField)
        {
            // Matching is a case-insensitive substring test on lowercased text, and an empty query
            // shows every row.
            string lowerText = inputField.InputFieldValue.ToLower();

            int actualIndex = 0;

            // At least one row must have been reported, since First throws on an empty map. That
            // row's height is used for every row.
            var firstItem = _itemMap.First().Value;
            
            // if only the first couple entries are found, we want to not make the list longer than it should
            var itemHeight = firstItem.Transform.sizeDelta.y;
            
            foreach (var pair in _itemMap.Reverse())
            {
                var item = pair.Value;

                item.ShouldBeVisible = string.IsNullOrEmpty(lowerText) || item.Text.ToLower().Contains(lowerText);
                item.Transform.gameObject.SetActive(item.ShouldBeVisible);
                
                if (!item.ShouldBeVisible) continue;
                
                // Visible rows are restacked with no gaps, counted in the map's reverse order.
                // With height 20 and three matches they get y = 10, 30 and 50, and the content is
                // resized to 60 below.
                item.Transform.anchoredPosition = new Vector2(0, itemHeight / 2 + (actualIndex * itemHeight));
                actualIndex++;
            }

            var contentTransform = GetDropdown().GetComponentInChildren<ScrollRect>().content;
            contentTransform.sizeDelta = new Vector2(contentTransform.sizeDelta.x, itemHeight * actualIndex);
        }

        private void HandleValueChanged(int value)
        {
            // Picking a value ends the Cancel guard before listeners hear of it, and the index
            // itself is not passed on.
            BlockCancelInput = false;
            OnDropdownValueChanged?.Invoke();
        }

        private UITextMesh GetText()
        {
            if (_text != null) return _text;
            var text = GetComponentInChildren<UITextMesh>();

            // The first UITextMesh child is kept as the label only when it is neither the caption
            // nor the item text. Otherwise lookups repeat, and Text and TextColor fall back to
            // empty and white.
            if (text != GetDropdown().captionText &&
                text != GetDropdown().itemText)
                _text = text;

            return _text;
        }

        public string Text
        {
            get { return GetText() == null ? string.Empty : GetText().Text; }
            set
            {
                if (GetText() == null)
                    return;

                GetText().Text = value;
                GetText().Active = !string.IsNullOrEmpty(value);
            }
        }
        
        public bool Interactable
        {
            get => GetSelectable() != null && GetSelectable().interactable;
            set 
            { 
                if (GetSelectable() != null) GetSelectable().interactable = value;
                if (InputIcon != null)
                    InputIcon.SetVisible(value);
            }
        }

        public Color TextColor
        {
            get { return GetText() == null ? Color.white : GetText().color; }
            set { if (GetText() != null) GetText().color = value; }
        }
        
        public int DropdownValueCount => GetDropdown().options.Count;

        private bool BlockCancelInput
        {
            get => _blockCancelInput;
            set
            {
                // Setting the current value again does nothing, so the Cancel callback and the
                // coroutine are registered at most once per block.
                if (value == _blockCancelInput) return;
                _blockCancelInput = value;

                if (_blockCancelInput)
                {
                    _inputManager?.AddInputCallback(InputLevel.PopupInPopup, InputActions.UI.Cancel, UnblockInput);
                    _unblockInputRoutine = StartCoroutine(CSUnblockInputRoutine());
                }
                else
                {
                    if (_unblockInputRoutine != null)
                        StopCoroutine(_unblockInputRoutine);

                    _unblockInputRoutine = null;
                    _inputManager?.Unregister(this);
                }
            }
        }

        protected void OnDisable()
        {
            // Disabling releases the guard, which stops the coroutine and unregisters this
            // component from the input manager.
            BlockCancelInput = false;
        }

        // this is because the size of the dropdown doesnt work in prefab. it needs to be set once it starts rendering. 
        void OnRectTransformDimensionsChange()
        {
            Invoke(nameof(AdaptDropdownSize), 0.1f);
        }

        public bool IsExpanded => GetDropdown().IsExpanded;

        public FontType DropdownFontType
        {
            get
            {
                var labelText = GetText();
                // The font type is read from the first UITextMesh other than the label, including
                // inactive ones, and defaults to LabelMedium when there is none. The setter
                // applies it to all of them, or to every text if no label was found.
                var nonLabelText = transform.GetComponentsInChildren<UITextMesh>(true).FirstOrDefault(x => x != labelText);

                if (nonLabelText == null) return FontType.LabelMedium;
                
                return nonLabelText.FontType;
            }
            set
            {
                var labelText = GetText();

                foreach (var l in transform.GetComponentsInChildren<UITextMesh>(true))
                    if (l != labelText)
                        l.FontType = value;
            }
        }

        public void Show()
        {
            // The guard is set before opening so a Cancel press on the open list is caught. Its
            // coroutine waits at least a frame before checking IsExpanded, by which time Show has
            // run.
            BlockCancelInput = true;
            GetDropdown().Show();

            var scrolltarget = 
                _dropdown.GetComponentInChildren<AutoScrollToSelected>(false);

            if (scrolltarget != null)
                scrolltarget.Refresh();
        }

        void AdaptDropdownSize()
        {
            if (_dropdown == null) return;

            var rt = _dropdown.GetComponent<RectTransform>();

            var width = rt.sizeDelta.x;
            
            // A 150-wide dropdown gets a 320-wide template and a 250-wide one keeps 250. The
            // height is always 400.
            if (_forceWideDropdown) width = rt.sizeDelta.x < 200 ? 320 : rt.sizeDelta.x;

            _dropdown.template.sizeDelta = new Vector2(width, 400);
        }

        void HandleOnDropdownSelect(UISelectionProxy proxy, BaseEventData eventData)
        {
            // This runs only in gamepad mode. The selection moves to the gamepad selectable one
            // frame later, and nothing happens when none is set.
            if(_inputManager.CurrentInputMode != InputMode.Gamepad)
            {
                return;
            }

            StartCoroutine(CSSelectComponent());
        }

        private IEnumerator CSSelectComponent()
        {
            yield return null;

            if (_gamepadSelectable != null)
                _gamepadSelectable.Select();
        }

        void HandleOnSubmit(UISelectionProxy proxy, BaseEventData eventData)
        {
            // A submit always sets the guard, but the list is opened here only when a gamepad
            // selectable is used.
            BlockCancelInput = true;

            if (_gamepadSelectable != null)
            {
                _dropdown.Show();
            }
        }

        private void UnblockInput()
        {
            BlockCancelInput = false;
            // The Cancel press that reached this callback ends the guard and is then passed to
            // SquelchBoundButtonUntilEndOfFrame.
            _inputManager.SquelchBoundButtonUntilEndOfFrame(InputActions.UI.Cancel);
        }

        private IEnumerator CSUnblockInputRoutine()
        {
            do
            {
                yield return null;
            }
            while (_dropdown != null && _dropdown.IsExpanded);

            // The field is cleared before the guard is released, so the setter does not call
            // StopCoroutine on this running coroutine.
            _unblockInputRoutine = null;
            BlockCancelInput = false;
        }

        public override TooltipDescription Tooltip
        {
            get => GetText().Tooltip;
            set => GetText().Tooltip = value;
        }

        public struct Option
        {
            public string Text;
            public Sprite Image;
            /// <summary>
            /// Used only when TooltipDetailsInstance is null; the constructor defaults it to an
            /// empty string.
            /// </summary>
            public string Tooltip;
            public IDetails TooltipDetailsInstance;

            public Option(string text, string tooltip = "", Sprite image = null, IDetails tooltipDetailsInstance = null)
            {
                Text = text;
                Image = image;
                Tooltip = tooltip;
                TooltipDetailsInstance = tooltipDetailsInstance;
            }
        }

        /// <summary>
        /// A class, so entries can be changed in place through the dictionary indexer and in the
        /// search loop.
        /// </summary>
        private class ItemMap
        {
            public string Text;
            public RectTransform Transform;
            public bool ShouldBeVisible;
        }
    }
}
