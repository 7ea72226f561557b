// Stand-in for the Unity engine (UnityEngine.UI.Slider): not the project's own code.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        private float minField, maxField = 1f, valueField;
        private bool whole;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public Direction direction { get; set; }
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public float minValue { get => minField; set { minField = value; Set(valueField, true); } }
        public float maxValue { get => maxField; set { maxField = value; Set(valueField, true); } }
        public bool wholeNumbers { get => whole; set { whole = value; Set(valueField, true); } }
        public float value { get => whole ? Mathf.Round(valueField) : valueField; set => Set(value, true); }
        public float normalizedValue
        {
            get => Mathf.Approximately(minField, maxField) ? 0f : Mathf.InverseLerp(minField, maxField, value);
            set => this.value = Mathf.Lerp(minField, maxField, value);
        }
        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Mathf.Min(minField, maxField), Mathf.Max(minField, maxField));
            if (whole) v = Mathf.Round(v);
            if (valueField == v) return;
            valueField = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }
}
