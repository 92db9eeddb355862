// Stand-in of UnityEngine.UI.InputField: the typed text (shown in its Text child, placeholder while empty); onValueChanged on each change, onEndEdit when editing ends.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity also validates Alphanumeric, Name and EmailAddress text and accepts '-' only as the
    /// first character of a number; here only IntegerNumber, Pin and DecimalNumber filter
    /// characters, and '-' passes anywhere.
    /// </summary>
    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] protected string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] private bool m_Focused;

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; UpdateLabel(); } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); text = m_Text; } }
        public bool readOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; } }
        public bool isFocused { get { return m_Focused; } }

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public string text {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        private void SetText(string value, bool sendCallback) {
            if (value == null) value = "";
            value = value.Replace("\0", string.Empty);
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_ContentType == ContentType.IntegerNumber || m_ContentType == ContentType.Pin) value = Filter(value, c => char.IsDigit(c) || c == '-');
            else if (m_ContentType == ContentType.DecimalNumber) value = Filter(value, c => char.IsDigit(c) || c == '-' || c == '.');
            if (m_Text == value) return;
            m_Text = value;
            UpdateLabel();
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        private static string Filter(string s, Func<char, bool> keep) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in s) if (keep(c)) sb.Append(c);
            return sb.ToString();
        }

        // The label shows the text (stars for passwords); the placeholder shows while the text is empty.
        private void UpdateLabel() {
            if (m_TextComponent != null)
                m_TextComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin
                    ? new string('*', m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        public void ActivateInputField() {
            if (!IsActive() || !IsInteractable()) return;
            // Focus is set at once here; Unity's field takes focus on its next update, and it also
            // returns early when there is no text component or that component has no font.
            m_Focused = true;
        }

        // Ends editing: onEndEdit receives the text.
        public void DeactivateInputField() {
            if (!m_Focused) return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }
    }
}
