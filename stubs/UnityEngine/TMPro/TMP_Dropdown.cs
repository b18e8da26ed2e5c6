// Stand-in for TextMesh Pro's TMP_Dropdown: the option list and chosen value with its event and caption, and Show building the item list from the template (no fade, no blocker).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;

            public OptionData()
            {
            }

            public OptionData(string text, Sprite image)
            {
                this.text = text;
                this.image = image;
            }
        }

        [SerializeField]
        private RectTransform m_Template;

        [SerializeField]
        private TMP_Text m_CaptionText;

        [SerializeField]
        private TMP_Text m_ItemText;

        [SerializeField]
        private int m_Value;

        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();

        private GameObject m_Dropdown;

        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public RectTransform template => m_Template;

        public TMP_Text captionText => m_CaptionText;

        public TMP_Text itemText => m_ItemText;

        public List<OptionData> options => m_Options;

        public bool IsExpanded => m_Dropdown != null;

        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText != null)
            {
                m_CaptionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? string.Empty : string.Empty;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        // Clones the template next to itself as the open list: its first Toggle is the item that is copied once per option,
        // the copies following it as siblings, each labelled by its first TMP_Text.
        public void Show()
        {
            if (!isActiveAndEnabled || !interactable || IsExpanded || m_Template == null)
            {
                return;
            }
            GameObject list = Instantiate(m_Template.gameObject, m_Template.parent, false);
            list.name = "Dropdown List";
            Toggle item = list.GetComponentInChildren<Toggle>(true);
            if (item != null)
            {
                item.gameObject.SetActive(false);
                for (int i = 0; i < m_Options.Count; i++)
                {
                    Toggle copy = Instantiate(item, item.transform.parent, false);
                    copy.name = "Item " + i + ": " + m_Options[i].text;
                    TMP_Text label = copy.GetComponentInChildren<TMP_Text>(true);
                    if (label != null)
                    {
                        label.text = m_Options[i].text;
                    }
                    copy.isOn = i == m_Value;
                    int index = i;
                    copy.onValueChanged.AddListener(on => OnItemClicked(index));
                    copy.gameObject.SetActive(true);
                }
            }
            list.SetActive(true);
            m_Dropdown = list;
        }

        /// <summary>
        /// Destroys the open list at once and leaves the selection alone. TMP instead fades the
        /// list out, destroys it after the fade and reselects the dropdown.
        /// </summary>
        public void Hide()
        {
            if (m_Dropdown != null)
            {
                Destroy(m_Dropdown);
            }
            m_Dropdown = null;
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        public virtual void OnSubmit(BaseEventData eventData) => Show();

        public virtual void OnCancel(BaseEventData eventData) => Hide();

        private void OnItemClicked(int index)
        {
            value = index;
            Hide();
        }
    }
}
