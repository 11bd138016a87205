// Stand-in for Unity's UI InputField: text cut to characterLimit and filtered by the content type; onValueChanged on each
// change, onEndEdit when editing ends. There is no keyboard: text comes from the text property or ProcessText.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] LineType m_LineType = LineType.SingleLine;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] bool m_ReadOnly;

        bool m_AllowInput;

        protected InputField() { }

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
        public bool readOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; } }
        public LineType lineType { get { return m_LineType; } set { m_LineType = value; } }
        public bool multiLine { get { return m_LineType != LineType.SingleLine; } }
        public bool isFocused { get { return m_AllowInput; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set
            {
                if (m_ContentType == value) return;
                m_ContentType = value;
                text = m_Text;
            }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                value = Math.Max(0, value);
                if (m_CharacterLimit == value) return;
                m_CharacterLimit = value;
                text = m_Text;
            }
        }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public void SetTextWithoutNotify(string input) { SetText(input, false); }

        void SetText(string value, bool sendCallback)
        {
            if (value == null) value = string.Empty;
            string filtered = Filter(value);
            if (m_Text == filtered) return;
            m_Text = filtered;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        // Keeps the characters the content type allows, up to the character limit.
        string Filter(string value)
        {
            var sb = new StringBuilder();
            foreach (char c in value)
            {
                if (m_CharacterLimit > 0 && sb.Length >= m_CharacterLimit) break;
                if (Allowed(sb, c)) sb.Append(c);
            }
            return sb.ToString();
        }

        bool Allowed(StringBuilder sofar, char c)
        {
            switch (m_ContentType)
            {
                case ContentType.IntegerNumber:
                    // char.IsDigit here also accepts digits outside '0' to '9' (other scripts),
                    // while Unity's integer and decimal checks accept only '0' to '9'.
                    return char.IsDigit(c) || (c == '-' && sofar.Length == 0);
                case ContentType.Pin:
                    return char.IsDigit(c);
                case ContentType.DecimalNumber:
                    return char.IsDigit(c) || (c == '-' && sofar.Length == 0) || (c == '.' && sofar.ToString().IndexOf('.') < 0);
                case ContentType.Alphanumeric:
                    // Letters and digits from any script pass in this stub, while Unity's
                    // Alphanumeric check accepts only ASCII letters and digits.
                    return char.IsLetterOrDigit(c);
                default:
                    // Name and EmailAddress fall through to this case, so only line breaks are
                    // filtered, unlike Unity, which checks characters for those types.
                    return multiLine || (c != '\n' && c != '\r');
            }
        }

        void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = m_ContentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
            }
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            // Focus starts at once in this stub, while Unity defers activation to its next
            // LateUpdate, so there isFocused is still false right after this call.
            m_AllowInput = true;
        }

        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        // Types text at the end, as a keyboard would while the field is focused.
        public void ProcessText(string typed)
        {
            if (!m_AllowInput || m_ReadOnly) return;
            text = m_Text + typed;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            // Submitting while focused ends editing here, while Unity's OnSubmit only starts
            // editing and does nothing when the field is already focused.
            if (m_AllowInput) DeactivateInputField();
            else ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            m_AllowInput = false;
            base.OnDisable();
        }
    }
}
