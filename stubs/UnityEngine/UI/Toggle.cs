// Stand-in for the Unity UI package (UnityEngine.UI): Toggle, switched by a left click or by
// isOn, and ToggleGroup, which keeps one toggle of its group on (Unity's rules, incl. a click on
// the toggle that is on, which stays on and reports true again).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's Toggle, there is no checkmark graphic, no transition and no submit (keyboard)
    /// handling; only isOn and the group change.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set => SetToggleGroup(value, true);
        }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        protected override void OnEnable() => SetToggleGroup(m_Group, false);

        protected override void OnDisable() => SetToggleGroup(null, false);

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null) m_Group.toggles.Remove(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup == null || !isActiveAndEnabled) return;
            if (!newGroup.toggles.Contains(this)) newGroup.toggles.Add(this);
            if (m_IsOn) newGroup.NotifyToggleOn(this, true);
        }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled &&
                (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !Usable) return;
            isOn = !isOn;
        }

        internal override string Describe() => (m_IsOn ? "toggle=on" : "toggle=off") + Lock;
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        internal readonly List<Toggle> toggles = new List<Toggle>();

        internal bool allowSwitchOff => m_AllowSwitchOff;

        protected override void Start() => EnsureValidState();

        protected override void OnEnable() => EnsureValidState();

        /// <summary>
        /// Unity throws an ArgumentException when the toggle is not registered in this group; this
        /// stub skips that check and switches the others off anyway.
        /// </summary>
        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var other in toggles.ToArray())
            {
                if (other == toggle) continue;
                if (sendCallback) other.isOn = false;
                else other.SetIsOnWithoutNotify(false);
            }
        }

        internal bool AnyTogglesOn() => toggles.Exists(t => t.isOn);

        /// <summary>Without switch-off one toggle is on; never more than one.</summary>
        private void EnsureValidState()
        {
            if (!m_AllowSwitchOff && !AnyTogglesOn() && toggles.Count != 0)
            {
                toggles[0].isOn = true;
                NotifyToggleOn(toggles[0], true);
            }
            var on = toggles.FindAll(t => t.isOn);
            for (int i = 1; i < on.Count; i++) on[i].isOn = false;
        }
    }
}
