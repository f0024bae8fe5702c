// Stand-in for UnityEngine.UI.InputField (Unity's text input): the text (set by code, or by the host in place of
// typing) within characterLimit, on one line unless multi line, and onValueChanged raised when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = String.Empty;
        int m_CharacterLimit;

        public LineType lineType { get; set; } = LineType.SingleLine;
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public bool multiLine
        {
            get { return lineType != LineType.SingleLine; }
        }

        // 0: no limit.
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); }
        }

        public string text
        {
            get { return m_Text; }
            set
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
                if (value != m_Text)
                {
                    m_Text = value;
                    onValueChanged.Invoke(m_Text);
                }
            }
        }
    }
}
