// Stand-in for TextMesh Pro's TMP_InputField: the edited text (limit and content-type filtering applied when it is set) and events, focus through selection, and the text and placeholder it shows (no keyboard typing).
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, ISubmitHandler
    {
        public enum ContentType
        {
            Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom,
        }

        public enum LineType
        {
            SingleLine, MultiLineSubmit, MultiLineNewline,
        }

        [SerializeField]
        private TMP_Text m_TextComponent;

        [SerializeField]
        private Graphic m_Placeholder;

        [SerializeField]
        private string m_Text = string.Empty;

        [SerializeField]
        private int m_CharacterLimit;

        [SerializeField]
        private ContentType m_ContentType;

        [SerializeField]
        private LineType m_LineType;

        [SerializeField]
        private bool m_HideSoftKeyboard;

        private bool m_Focused;

        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onSubmit = new UnityEvent<string>();
        public UnityEvent<string> onSelect = new UnityEvent<string>();
        public UnityEvent<string> onDeselect = new UnityEvent<string>();
        public UnityEvent<TouchScreenKeyboard.Status> onTouchScreenKeyboardStatusChanged = new UnityEvent<TouchScreenKeyboard.Status>();

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        public bool isFocused => m_Focused;

        public Graphic placeholder => m_Placeholder;

        public bool shouldHideSoftKeyboard => m_HideSoftKeyboard;

        public int characterLimit
        {
            get => m_CharacterLimit;
            set => m_CharacterLimit = Math.Max(0, value);
        }

        public ContentType contentType
        {
            get => m_ContentType;
            // Only stores the type. TMP also applies it by setting line type, keyboard and
            // character validation to match, so number and password types force a single line
            // there.
            set => m_ContentType = value;
        }

        public LineType lineType
        {
            get => m_LineType;
            set => m_LineType = value;
        }

        // Takes keyboard focus and makes this the event system's selection.
        public void ActivateInputField()
        {
            // Focus is taken at once and needs no text component. TMP needs a text component with
            // a font and only activates the field on its next update.
            if (m_Focused || !isActiveAndEnabled || !interactable)
            {
                return;
            }
            m_Focused = true;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        public void DeactivateInputField()
        {
            // Only clears the focus flag. TMP's version also ends the edit and raises onEndEdit,
            // an event this stub does not have.
            m_Focused = false;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            onSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            onDeselect.Invoke(m_Text);
        }

        // Submit focuses an idle field; on a focused field it ends the edit as the Enter key does.
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!isActiveAndEnabled || !interactable)
            {
                return;
            }
            if (!m_Focused)
            {
                ActivateInputField();
                return;
            }
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        private void SetText(string value, bool sendCallback)
        {
            var result = new StringBuilder();
            foreach (char c in value ?? string.Empty)
            {
                if ((m_CharacterLimit == 0 || result.Length < m_CharacterLimit) && IsValid(c, result))
                {
                    result.Append(c);
                }
            }
            string filtered = result.ToString();
            if (filtered == m_Text)
            {
                return;
            }
            m_Text = filtered;
            if (m_TextComponent != null)
            {
                bool hidden = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
                m_TextComponent.text = hidden ? new string('*', m_Text.Length) : m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = m_Text.Length == 0;
            }
            if (sendCallback)
            {
                onValueChanged.Invoke(m_Text);
            }
        }

        private bool IsValid(char c, StringBuilder before)
        {
            if (m_LineType == LineType.SingleLine && (c == '\n' || c == '\r' || c == '\t'))
            {
                return false;
            }
            bool sign = c == '-' && before.Length == 0;
            switch (m_ContentType)
            {
                case ContentType.IntegerNumber:
                    return char.IsDigit(c) || sign;
                case ContentType.Pin:
                    return char.IsDigit(c);
                case ContentType.DecimalNumber:
                    return char.IsDigit(c) || sign || (c == '.' || c == ',') && before.ToString().IndexOfAny(new[] { '.', ',' }) < 0;
                case ContentType.Alphanumeric:
                    return char.IsLetterOrDigit(c);
                default:
                    return true;
            }
        }
    }
}
