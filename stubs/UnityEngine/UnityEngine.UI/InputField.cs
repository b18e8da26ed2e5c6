// Stand-in for UnityEngine.UI.InputField: text kept to its content and line types, focus, and the end-edit event.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // No keyboard reaches it: text comes from code, and focus from ActivateInputField until the field is deselected.
    public class InputField : Selectable, ISubmitHandler
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private Text m_TextComponent;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        private bool m_Focused;

        public Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public bool isFocused => m_Focused;

        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                text = m_Text;
            }
        }

        public LineType lineType
        {
            get => m_LineType;
            set
            {
                m_LineType = value;
                text = m_Text;
            }
        }

        // Kept to what the content and line types allow; the text component shows it (masked for passwords and pins).
        public string text
        {
            get => m_Text;
            set
            {
                var kept = new StringBuilder();
                foreach (char c in value ?? string.Empty)
                {
                    if (IsAllowed(kept, c))
                    {
                        kept.Append(c);
                    }
                }
                m_Text = kept.ToString();
                if (m_TextComponent != null)
                {
                    bool masked = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
                    m_TextComponent.text = masked ? new string('*', m_Text.Length) : m_Text;
                }
            }
        }

        /// <summary>
        /// Name, EmailAddress and Autocorrected text pass unchanged here, while Unity keeps Name
        /// and EmailAddress to their own character sets and capitalises names. Alphanumeric takes
        /// any Unicode letter or digit here, where Unity takes only ASCII letters and digits.
        /// </summary>
        private bool IsAllowed(StringBuilder before, char c) => c == '\n' || c == '\r'
            ? m_LineType != LineType.SingleLine
            : m_ContentType switch
            {
                ContentType.IntegerNumber => char.IsDigit(c) || (c == '-' && before.Length == 0),
                ContentType.DecimalNumber => char.IsDigit(c) || (c == '-' && before.Length == 0)
                    || (c == '.' && before.ToString().IndexOf('.') < 0),
                ContentType.Alphanumeric => char.IsLetterOrDigit(c),
                ContentType.Pin => char.IsDigit(c),
                _ => true
            };

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
            {
                // Focus comes at once here; Unity takes it on the field's next LateUpdate.
                m_Focused = true;
            }
        }

        // Losing focus ends the edit and reports the text.
        public void DeactivateInputField()
        {
            if (!m_Focused)
            {
                return;
            }
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable() && !m_Focused)
            {
                ActivateInputField();
            }
        }
    }
}
