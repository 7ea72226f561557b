// Stand-in for the Unity engine (UnityEngine.UI.Selectable): not the project's own code.
// Select() makes the object EventSystem.current's selected one, which calls OnSelect on it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        ISelectHandler, IDeselectHandler, IMoveHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        private static readonly List<Selectable> selectables = new List<Selectable>();
        private bool interactableField = true;
        private bool hovered, pressed, hasSelection;

        public static Selectable[] allSelectablesArray => selectables.ToArray();
        public static int allSelectableCount => selectables.Count;

        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public Transition transition { get; set; } = Transition.ColorTint;
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public bool interactable
        {
            get => interactableField;
            set
            {
                if (interactableField == value) return;
                interactableField = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        protected SelectionState currentSelectionState =>
            !IsInteractable() ? SelectionState.Disabled : pressed ? SelectionState.Pressed : hasSelection ? SelectionState.Selected
            : hovered ? SelectionState.Highlighted : SelectionState.Normal;

        protected override void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }
        protected override void OnEnable() { if (!selectables.Contains(this)) selectables.Add(this); }
        protected override void OnDisable() { selectables.Remove(this); hovered = pressed = false; }

        public virtual bool IsInteractable()
        {
            if (!interactableField) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
        protected bool IsHighlighted() => hovered;
        protected bool IsPressed() => pressed;

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData) => hasSelection = true;
        public virtual void OnDeselect(BaseEventData eventData) => hasSelection = false;
        public virtual void OnPointerEnter(PointerEventData eventData) => hovered = true;
        public virtual void OnPointerExit(PointerEventData eventData) => hovered = false;
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            pressed = true;
        }
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) pressed = false;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = null;
            switch (eventData.moveDir)
            {
                case MoveDirection.Up: next = FindSelectableOnUp(); break;
                case MoveDirection.Down: next = FindSelectableOnDown(); break;
                case MoveDirection.Left: next = FindSelectableOnLeft(); break;
                case MoveDirection.Right: next = FindSelectableOnRight(); break;
            }
            if (next != null && next.IsActive()) { eventData.selectedObject = next.gameObject; }
        }

        public virtual Selectable FindSelectableOnUp() => FindFor(navigation.selectOnUp, Vector3.up);
        public virtual Selectable FindSelectableOnDown() => FindFor(navigation.selectOnDown, Vector3.down);
        public virtual Selectable FindSelectableOnLeft() => FindFor(navigation.selectOnLeft, Vector3.left);
        public virtual Selectable FindSelectableOnRight() => FindFor(navigation.selectOnRight, Vector3.right);

        private Selectable FindFor(Selectable explicitTarget, Vector3 dir)
        {
            if (navigation.mode == Navigation.Mode.Explicit) return explicitTarget;
            if (navigation.mode == Navigation.Mode.None) return null;
            return FindSelectable(dir);
        }

        /// <summary>The nearest interactable selectable whose position lies in the given direction.</summary>
        public Selectable FindSelectable(Vector3 dir)
        {
            var from = transform.position;
            return selectables.Where(s => s != this && s != null && s.IsInteractable() && s.navigation.mode != Navigation.Mode.None)
                .Select(s => (s, d: s.transform.position - from))
                .Where(p => Vector3.Dot(dir, p.d) > 0f)
                .OrderBy(p => p.d.sqrMagnitude / Vector3.Dot(dir, p.d))
                .Select(p => p.s).FirstOrDefault();
        }
    }
}
