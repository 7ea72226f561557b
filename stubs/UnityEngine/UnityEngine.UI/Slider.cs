// Stand-in for the Unity engine (UnityEngine.UI.Slider): not the project's own code.
// The value stays within 0..maxValue; a new value raises onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        private float maxField = 1f, valueField;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float maxValue { get => maxField; set { maxField = value; Set(valueField); } }
        public float value { get => valueField; set => Set(value); }

        private void Set(float input)
        {
            float v = Mathf.Clamp(input, 0f, maxField);
            if (valueField == v) return;
            valueField = v;
            onValueChanged.Invoke(v);
        }
    }
}
