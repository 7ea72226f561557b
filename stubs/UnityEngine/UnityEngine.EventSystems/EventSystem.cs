// Stand-in for the Unity engine (UnityEngine.EventSystems.EventSystem): not the project's own code.
// It keeps the selected object and calls the select handlers; the host delivers pointer events
// (Click, PointerDown/Up/Enter/Exit, Scroll, Submit) to the object under the pointer through it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private GameObject selected;
        private bool selecting;

        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.FirstOrDefault(); }
            set { if (value != null) { systems.Remove(value); systems.Insert(0, value); } }
        }

        public bool sendNavigationEvents { get; set; } = true;
        public GameObject firstSelectedGameObject;
        public GameObject currentSelectedGameObject => selected;
        public bool alreadySelecting => selecting;

        protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }
        protected override void Start() { if (firstSelectedGameObject != null && selected == null) SetSelectedGameObject(firstSelectedGameObject); }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
            selecting = true;
            try
            {
                if (selected == this.selected) return;
                var previous = this.selected;
                this.selected = selected;
                if (previous != null) Execute<IDeselectHandler>(previous, h => h.OnDeselect(pointer));
                if (selected != null) Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            finally { selecting = false; }
        }

        /// <summary>Calls handler on every component of target that implements T; false when none does.</summary>
        public static bool Execute<T>(GameObject target, Action<T> handler) where T : class, IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            foreach (var h in handlers)
            {
                try { handler(h); } catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        /// <summary>Sends the event to the first object from target up its parents that handles it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject target, Action<T> handler) where T : class, IEventSystemHandler
        {
            for (var t = target != null ? target.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, handler)) return t.gameObject;
            return null;
        }

        private PointerEventData Pointer(GameObject target, PointerEventData.InputButton button) =>
            new PointerEventData(this) { button = button, position = Input.mousePosition, pointerEnter = target, pointerPress = target };

        // ---- host part: what Unity's input module delivers ----

        /// <summary>Host: the pointer goes down on target (selecting it, as a click does) and comes up on it: a click.</summary>
        public void Click(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            PointerDown(target, button);
            PointerUp(target, button);
            var data = Pointer(target, button);
            ExecuteHierarchy<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }
        /// <summary>Host: the pointer goes down on target; a press off the selected object's handler deselects it.</summary>
        public void PointerDown(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            var data = Pointer(target, button);
            GameObject selectHandler = null;
            for (var t = target != null ? target.transform : null; t != null && selectHandler == null; t = t.parent)
                if (t.gameObject.GetComponent<ISelectHandler>() != null) selectHandler = t.gameObject;
            if (selectHandler != selected) SetSelectedGameObject(null, data);
            ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
        }
        public void PointerUp(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            var data = Pointer(target, button);
            ExecuteHierarchy<IPointerUpHandler>(target, h => h.OnPointerUp(data));
        }
        public void PointerEnter(GameObject target)
        {
            var data = Pointer(target, PointerEventData.InputButton.Left);
            for (var t = target != null ? target.transform : null; t != null; t = t.parent)
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
        }
        public void PointerExit(GameObject target)
        {
            var data = Pointer(target, PointerEventData.InputButton.Left);
            for (var t = target != null ? target.transform : null; t != null; t = t.parent)
                Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
        }
        public void Scroll(GameObject target, Vector2 delta)
        {
            var data = Pointer(target, PointerEventData.InputButton.Left);
            data.scrollDelta = delta;
            ExecuteHierarchy<IScrollHandler>(target, h => h.OnScroll(data));
        }
        /// <summary>Host: the submit action on the selected object.</summary>
        public void Submit() => ExecuteHierarchy<ISubmitHandler>(selected, h => h.OnSubmit(new BaseEventData(this)));
        /// <summary>Host: a navigation move from the selected object.</summary>
        public void Move(MoveDirection dir)
        {
            var data = new AxisEventData(this) { moveDir = dir };
            ExecuteHierarchy<IMoveHandler>(selected, h => h.OnMove(data));
        }
    }
}
