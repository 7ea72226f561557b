/*
 * Reports a Selectable as highlighted when it gains selection or the pointer, and releases the
 * highlight on deselect, pointer exit or disable. Highlight plays the cursor sound and hands this
 * object to the shared highlight controller in GameController.InputManager. While IsHighlighted is
 * true, Update asks that controller to refresh whenever the object's world position changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using JalreTor.Audio;

namespace JalreTor.UI
{
    [RequireComponent(typeof(Selectable))]
    public class HighlightableButtonUI : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
    {
        protected Selectable selectable;

        public bool IsHighlighted { get; set; }

        Vector3 savedPosition = Vector3.zero;

        protected virtual void Awake()
        {
            selectable = GetComponent<Selectable>();
        }

        private void Update()
        {
            // Comparing against the stored position means a refresh is requested once per move,
            // not every frame.
            if (IsHighlighted && transform.position != savedPosition)
            {
                savedPosition = transform.position;
                GameController.InputManager.Highlights.RefreshHighlight();
            }
        }

        public virtual void Highlight()
        {
            if (selectable != null && selectable.enabled)
            {
                if (GameController.AudioManager != null)
                {
                    GameController.AudioManager.PlaySound(AudioManager.CURSOR_HASH);
                }
                else
                {
                    Debug.LogError("AudioManager is null!");
                }

                if (GameController.InputManager?.Highlights != null)
                {
                    GameController.InputManager.Highlights.Highlight(this);
                }
                else
                {
                    Debug.LogError("InputManager or Highlights is null!");
                }
            }
            // Recording the position here keeps the first Update after highlighting from
            // requesting a refresh for a move that did not happen.
            savedPosition = transform.position;
        }
        public virtual void StopHighlighting()
        {
            if (IsHighlighted)
            {
                GameController.InputManager.Highlights.StopHighlighting(this);
            }
        }

        private void OnDisable()
        {
            // Releases the highlight so it does not stay on an object that is no longer active.
            if (IsHighlighted)
            {
                GameController.InputManager.Highlights.StopHighlighting(this);
            }
        }

        public virtual void OnSelect(BaseEventData eventData) => Highlight();
        public virtual void OnDeselect(BaseEventData eventData) => StopHighlighting();

        public virtual void OnPointerEnter(PointerEventData eventData) => Highlight();
        public virtual void OnPointerExit(PointerEventData eventData) => StopHighlighting();
    }
}
