// Stand-in for UnityEngine.UI.InputField (Unity's text input): the text (set by code or by the host in place of
// typing) within characterLimit, single line or multi line, and onValueChanged raised when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = String.Empty;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] LineType m_LineType = LineType.SingleLine;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set { SetText(value); }
        }

        // 0: no limit.
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); }
        }

        public LineType lineType
        {
            get { return m_LineType; }
            set { m_LineType = value; }
        }

        public bool multiLine
        {
            get { return m_LineType != LineType.SingleLine; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        void SetText(string value)
        {
            value = value ?? String.Empty;
            if (!multiLine)
            {
                value = value.Replace("\r", String.Empty).Replace("\n", String.Empty);
            }
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
            {
                value = value.Substring(0, m_CharacterLimit);
            }
            if (value == m_Text)
            {
                return;
            }
            m_Text = value;
            m_OnValueChanged.Invoke(m_Text);
        }
    }
}
