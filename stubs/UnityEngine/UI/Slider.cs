// Stand-in of UnityEngine.UI.Slider: a value kept between minValue and maxValue; a change fires onValueChanged; a press or drag sets it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect;
        public RectTransform handleRect;

        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        /// <summary>
        /// A minValue, maxValue or wholeNumbers change that clamps the value sends no
        /// onValueChanged here; Unity's setters re-clamp with the callback on.
        /// </summary>
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, false); } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public virtual float value {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        public float normalizedValue {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        private float ClampValue(float input) {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            return v;
        }

        protected virtual void Set(float input, bool sendCallback) {
            float v = ClampValue(input);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        // As Unity's: a press, then each drag, puts the value where the pointer is along the bar, when it may be dragged.
        // The bar is the slider's own rectangle (the layouts have no fill or handle area).
        public virtual void OnPointerDown(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData); }

        public virtual void OnDrag(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData); }

        private bool MayDrag(PointerEventData eventData) =>
            IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;

        private void UpdateDrag(PointerEventData eventData) {
            if (!(transform is RectTransform area)) return;
            bool horizontal = m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;
            Rect r = area.rect;
            Vector3 pos = area.position, scale = area.lossyScale;
            float size = horizontal ? r.width * scale.x : r.height * scale.y;
            if (size <= 0) return;
            // Positions are read as world coordinates with no camera or rotation, where Unity
            // converts the pointer into the rectangle's local space with the press camera.
            float start = horizontal ? pos.x + r.x * scale.x : pos.y + r.y * scale.y;
            float t = Mathf.Clamp01(((horizontal ? eventData.position.x : eventData.position.y) - start) / size);
            normalizedValue = m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom ? 1f - t : t;
        }
    }
}
