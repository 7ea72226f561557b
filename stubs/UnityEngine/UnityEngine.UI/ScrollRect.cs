// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): not the project's own code.
// A scroll moves the normalized position by the wheel delta times scrollSensitivity over the
// content's overflow, clamped to 0..1 as a Clamped movement type does.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public enum MovementType { Unrestricted, Elastic, Clamped }

        private Vector2 normalized = new Vector2(0f, 1f);

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition { get => normalized; set => SetNormalized(value); }
        public float horizontalNormalizedPosition { get => normalized.x; set => SetNormalized(new Vector2(value, normalized.y)); }
        public float verticalNormalizedPosition { get => normalized.y; set => SetNormalized(new Vector2(normalized.x, value)); }

        private void SetNormalized(Vector2 v)
        {
            v = new Vector2(Mathf.Clamp01(v.x), Mathf.Clamp01(v.y));
            if (v == normalized) return;
            normalized = v;
            onValueChanged.Invoke(v);
        }

        private Vector2 Overflow()
        {
            var view = viewport != null ? viewport : transform as RectTransform;
            var viewSize = view != null ? view.rect.size : Vector2.zero;
            var contentSize = content != null ? content.rect.size : Vector2.zero;
            return new Vector2(Mathf.Max(0f, contentSize.x - viewSize.x), Mathf.Max(0f, contentSize.y - viewSize.y));
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive()) return;
            var delta = data.scrollDelta;
            delta.y *= -1;
            if (vertical && !horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0; }
            if (horizontal && !vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0; }
            var over = Overflow();
            var move = delta * scrollSensitivity;
            var n = normalized;
            if (over.x > 0) n.x += move.x / over.x;
            if (over.y > 0) n.y -= move.y / over.y;
            SetNormalized(n);
        }

        public void StopMovement() => velocity = Vector2.zero;
    }
}
