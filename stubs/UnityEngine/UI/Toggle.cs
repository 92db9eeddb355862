// Stand-in of UnityEngine.UI.Toggle: an on/off switch; a click flips it, a change fires onValueChanged; a ToggleGroup keeps one on.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group {
            get { return m_Group; }
            set {
                m_Group = value;
                SetToggleGroup(m_Group, true);
            }
        }

        // Registers with the group while active, as Unity's Toggle does (OnEnable/OnDisable).
        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue) {
            ToggleGroup oldGroup = m_Group;
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && newGroup != oldGroup && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        protected override void OnEnable() {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
        }

        protected override void OnDisable() {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        public bool isOn {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        private void Set(bool value, bool sendCallback) {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // Unity also requires the group itself to be active and enabled before it keeps one
            // toggle on.
            if (m_Group != null && IsActive()) {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)) {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        private void InternalToggle() {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData) {
            // Any button flips it here; Unity's Toggle reacts to the left button only.
            InternalToggle();
        }
    }
}
