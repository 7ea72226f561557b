/*
 * Lowers a UI Text label by moveDistance while the left pointer button is held on this object, and
 * eases it back on release or when the pointer leaves. The pointer handlers only set
 * targetPosition. Update then moves the label toward that target every frame. originalPosition is
 * the rest point that every target is derived from.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace utage.ButtonTextMover
{
    public class AdvancedButtonTextMover : MonoBehaviour,
    IPointerDownHandler,
    IPointerUpHandler,
    IPointerExitHandler
    {
        [SerializeField] private Text buttonText;
        [SerializeField] private float moveDistance = 2f;
        [SerializeField] private float animationSpeed = 10f;

        /// <summary>
        /// Captured from the label in InitializePosition. OnDisable writes it back, so the label is
        /// already at rest when OnEnable captures it again.
        /// </summary>
        private Vector3 originalPosition;
        private Vector3 targetPosition;
        private bool isPressed = false;

        void Start()
        {
            InitializePosition();
        }

        void OnEnable()
        {
            InitializePosition();
        }

        void OnDisable()
        {
            isPressed = false;
            if (buttonText != null)
            {
                // Snapping back here means a label disabled mid-press is not recorded as lowered
                // the next time it is enabled.
                buttonText.transform.localPosition = originalPosition;
            }
        }

        private void InitializePosition()
        {
            if (buttonText != null)
            {
                originalPosition = buttonText.transform.localPosition;
                targetPosition = originalPosition;
                isPressed = false;
                buttonText.transform.localPosition = originalPosition; // 初期状態を即座に適用
            }
        }

        void Update()
        {
            if (buttonText != null)
            {
                // The label covers a fraction animationSpeed * deltaTime of the remaining distance
                // each frame. At 60 fps with speed 10 that is about 0.17. Lerp clamps the factor
                // to 1, so at 10 fps or lower it snaps straight to the target.
                buttonText.transform.localPosition = Vector3.Lerp(
                    buttonText.transform.localPosition,
                    targetPosition,
                    animationSpeed * Time.deltaTime
                );
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                isPressed = true;
                // Example: a rest y of 0 with moveDistance 2 gives a target y of -2, in the
                // parent's local units.
                targetPosition = originalPosition + Vector3.down * moveDistance;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                isPressed = false;
                targetPosition = originalPosition;
            }
        }

        // マウスの場合、ボタンの外に出た時も元の位置に戻す
        public void OnPointerExit(PointerEventData eventData)
        {
            // Exit does not check which button caused the press. It only acts when a left press
            // has been recorded.
            if (isPressed)
            {
                isPressed = false;
                targetPosition = originalPosition;
            }
        }
    }
}
