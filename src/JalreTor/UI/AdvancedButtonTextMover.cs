/*
 * Shifts a button's TextMeshPro label down while the pointer is held on it and eases it back on
 * release, giving a pressed look. Start records the label's resting local position. The pointer
 * handlers only change a target position, and Update moves the label toward that target each
 * frame. Presses are ignored while the component or its object is inactive, or while an attached
 * Button is not interactable, and leaving the button or disabling the component cancels a press.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JalreTor.UI
{
    public class AdvancedButtonTextMover : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        [SerializeField] private TextMeshProUGUI buttonText;
        [SerializeField] private float moveDistance = 2f; // Расстояние смещения текста при нажатии
        [SerializeField] private float animationSpeed = 10f; // Скорость анимации смещения

        /// <summary>
        /// Resting local position captured in Start; both the release target and the pressed offset
        /// are measured from it.
        /// </summary>
        private Vector3 originalPosition;
        private Vector3 targetPosition;
        private bool isPressed;
        private Button button;

        private void Start()
        {
            // May be null when no Button is attached, and IsComponentActive then treats the object
            // as interactable.
            button = GetComponent<Button>();
            if (buttonText != null)
            {
                originalPosition = buttonText.transform.localPosition;
                targetPosition = originalPosition;
            }
        }

        private void Update()
        {
            // Проверяем, активен ли компонент и его игровой объект
            if (!IsComponentActive())
                return;

            // Плавное перемещение текста к целевой позиции
            if (buttonText != null)
            {
                // Covers a fixed fraction of the remaining gap each frame: with animationSpeed 10
                // and a 0.016 s frame that is 16% of the distance. Unscaled time keeps it moving
                // while Time.timeScale is 0, and a factor of 1 or more snaps straight to the
                // target.
                buttonText.transform.localPosition = Vector3.Lerp(
                    buttonText.transform.localPosition,
                    targetPosition,
                    animationSpeed * Time.unscaledDeltaTime
                );
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Если компонент неактивен, выходим
            if (!IsComponentActive())
                return;
                
            isPressed = true;
            // With moveDistance 2 and a resting y of 0, the target becomes y = -2 in the parent's
            // local space.
            targetPosition = originalPosition + Vector3.down * moveDistance;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Если компонент неактивен, выходим
            if (!IsComponentActive())
                return;
                
            isPressed = false;
            targetPosition = originalPosition;
        }

        // Для случая, если курсор переместился с кнопки, не отпуская её
        public void OnPointerExit(PointerEventData eventData)
        {
            // Unlike the other handlers there is no activity check here, so a press is cancelled
            // even on a non-interactable button.
            if (isPressed)
            {
                isPressed = false;
                targetPosition = originalPosition;
            }
        }

        private void OnDisable()
        {
            // Сбрасываем позицию текста и состояние при деактивации компонента
            if (isPressed)
            {
                isPressed = false;
                targetPosition = originalPosition;
                if (buttonText != null)
                {
                    // Set directly because Update no longer runs on a disabled component, so the
                    // easing could not bring the label back.
                    buttonText.transform.localPosition = originalPosition;
                }
            }
        }

        // Вспомогательный метод для проверки активности компонента
        private bool IsComponentActive()
        {
            if (!enabled || !gameObject.activeInHierarchy)
                return false;
                
            if (button != null && !button.interactable)
                return false;
                
            return true;
        }
    }
}
