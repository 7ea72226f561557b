// Stand-in for the Unity engine (UnityEngine.EventSystems.EventSystem): not the project's own code.
// It keeps the selected object and calls the select handlers; the host delivers pointer events
// (Click, PointerDown/Up/Enter/Exit) to the object under the pointer through it.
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

        public static EventSystem current => systems.FirstOrDefault(s => s != null);

        public GameObject currentSelectedGameObject => selected;
        internal bool alreadySelecting => selecting;

        protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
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

        /// <summary>Calls handler on every active component of target that implements T; false when none does.</summary>
        private static bool Execute<T>(GameObject target, Action<T> handler) where T : class, IEventSystemHandler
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
        private static void ExecuteHierarchy<T>(GameObject target, Action<T> handler) where T : class, IEventSystemHandler
        {
            for (var t = target != null ? target.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, handler)) return;
        }

        private PointerEventData Pointer(GameObject target, PointerEventData.InputButton button) =>
            new PointerEventData(this) { button = button };

        // ---- host part: what Unity's input module delivers ----

        /// <summary>Host: the pointer goes down on target and comes up on it: a click.</summary>
        public void Click(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            PointerDown(target, button);
            PointerUp(target, button);
            var data = Pointer(target, button);
            ExecuteHierarchy<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        /// <summary>Host: the pointer goes down on target; a press off the selected object's select handler deselects it.</summary>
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

        /// <summary>Host: the pointer comes over target: it and its parents get OnPointerEnter.</summary>
        public void PointerEnter(GameObject target)
        {
            var data = Pointer(target, PointerEventData.InputButton.Left);
            for (var t = target != null ? target.transform : null; t != null; t = t.parent)
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
        }

        /// <summary>Host: the pointer leaves target: it and its parents get OnPointerExit.</summary>
        public void PointerExit(GameObject target)
        {
            var data = Pointer(target, PointerEventData.InputButton.Left);
            for (var t = target != null ? target.transform : null; t != null; t = t.parent)
                Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
        }
    }
}
