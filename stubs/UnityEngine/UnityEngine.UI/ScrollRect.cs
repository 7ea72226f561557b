// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): not the project's own code.
// The normalized position stays within 0..1 on both axes.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        private Vector2 normalized = new Vector2(0f, 1f);

        public RectTransform content { get; set; }
        public Vector2 normalizedPosition
        {
            get => normalized;
            set => normalized = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
        }
    }
}
