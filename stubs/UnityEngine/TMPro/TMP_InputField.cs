// Stand-in for Unity's TextMeshPro package (TMPro): not the project's own code.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A text field: focused by ActivateInputField, the edit ends (onEndEdit) when it loses the selection.</summary>
    public class TMP_InputField : Selectable
    {
        public enum LineType { SingleLine, MultiLineNewline = 2 }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        public string text { get; set; } = "";
        public LineType lineType { get; set; } = LineType.SingleLine;
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public bool isFocused { get; private set; }

        public void ActivateInputField()
        {
            if (isActiveAndEnabled && interactable) isFocused = true;
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(text);
        }
    }
}
