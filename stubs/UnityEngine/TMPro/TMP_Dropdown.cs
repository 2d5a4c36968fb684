// Stand-in for the TextMeshPro package (TMPro): TMP_Dropdown, a list of options and the chosen
// index, reported to onValueChanged when it changes; and TMP_InputField, a text a player edits
// while the field is interactable, reported to onEndEdit when the editing ends.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData(string text) => m_Text = text;

            public string text => m_Text;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        private string _caption;

        public List<OptionData> options => m_Options;

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        protected override void Start() => RefreshShownValue();

        /// <summary>Shows the chosen option's text as the caption.</summary>
        public void RefreshShownValue() =>
            _caption = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text : "";

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        internal override string Describe() => $"dropdown={m_Value} {TextLine.Describe(_caption)}" + Lock;
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        private bool _editing;

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        /// <summary>Takes the keyboard focus, when interactable.</summary>
        public void ActivateInputField() => _editing = interactable && isActiveAndEnabled;

        /// <summary>Ends the editing (as losing the focus does) and reports the text.</summary>
        public void DeactivateInputField()
        {
            if (!_editing) return;
            _editing = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        internal override string Describe() =>
            "input=" + TextLine.Describe(m_Text) + (_editing ? " editing" : "") + Lock;
    }
}
