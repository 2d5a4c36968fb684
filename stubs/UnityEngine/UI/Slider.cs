// Stand-in for the Unity UI package (UnityEngine.UI): Slider (a value clamped to its range and
// reported to onValueChanged when it changes) and ScrollRect (its normalized scroll position,
// reported to onValueChanged when it changes).
using System;
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's Slider, there is no dragging and no wholeNumbers, so the value changes only
    /// when code sets it and is never rounded.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public float minValue
        {
            get => m_MinValue;
            set
            {
                if (m_MinValue == value) return;
                m_MinValue = value;
                Set(m_Value, true);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                if (m_MaxValue == value) return;
                m_MaxValue = value;
                Set(m_Value, true);
            }
        }

        public float value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (sendCallback) m_OnValueChanged.Invoke(newValue);
        }

        internal override string Describe() =>
            "slider=" + value.ToString("0.###", CultureInfo.InvariantCulture) + Lock;
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [SerializeField] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>0..1 on each axis: (0, 0) is the bottom left of the content, (0, 1) its top left.</summary>
        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            // Unity invokes onValueChanged from LateUpdate after the content moves; this stub
            // invokes it at once, here, and keeps the position as a stored value with no content
            // behind it.
            set
            {
                var clamped = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (clamped == m_NormalizedPosition) return;
                m_NormalizedPosition = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => m_NormalizedPosition.x;
            set => normalizedPosition = new Vector2(value, m_NormalizedPosition.y);
        }

        public float verticalNormalizedPosition
        {
            get => m_NormalizedPosition.y;
            set => normalizedPosition = new Vector2(m_NormalizedPosition.x, value);
        }
    }
}
