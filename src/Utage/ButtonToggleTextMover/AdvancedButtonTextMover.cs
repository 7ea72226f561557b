/*
 * Keeps a Text label lowered while an associated Toggle is on or while the left pointer button is
 * held, and otherwise eases it to rest. Start looks for the Toggle on this object, then among its
 * parents, then among its children. It then records the label's rest position, snaps the label to
 * match the toggle's state and subscribes to onValueChanged. Pointer events and toggle changes all
 * call UpdateTextPosition, which sets targetPosition. Update lerps the label toward that target,
 * and OnDestroy removes the subscription.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace utage.ButtonToggleTextMover
{
    public class AdvancedButtonTextMover : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private Text buttonText;
        [SerializeField] private float moveDistance = 2f;
        [SerializeField] private float animationSpeed = 10f;
        
        /// <summary>
        /// May remain null, in which case only the press state decides the position.
        /// </summary>
        private Toggle toggle;
        private Vector3 originalPosition;
        private Vector3 targetPosition;
        private bool isPressed = false;
    
        void Start()
        {
            // 自動でToggleコンポーネントを取得
            toggle = GetComponent<Toggle>();
            if (toggle == null)
            {
                toggle = GetComponentInParent<Toggle>();
            }
            if (toggle == null)
            {
                toggle = GetComponentInChildren<Toggle>();
            }
            
            if (buttonText != null)
            {
                isPressed = false;
                // Recorded once here, and every target is computed relative to it.
                originalPosition = buttonText.transform.localPosition;
                
                // Toggle初期状態を反映
                if (toggle != null)
                {
                    if (toggle.isOn)
                    {
                        targetPosition = originalPosition + Vector3.down * moveDistance;
                    }
                    else
                    {
                        targetPosition = originalPosition;
                    }
                }
                else
                {
                    targetPosition = originalPosition;
                }
                
                // Snapping at start lets a toggle that begins on show its label already lowered,
                // without a visible slide.
                buttonText.transform.localPosition = targetPosition; // 初期状態を即座に適用
            }
            
            if (toggle != null)
            {
                // Without a Toggle nothing is subscribed, and OnDestroy skips removal to match.
                toggle.onValueChanged.AddListener(OnToggleValueChanged);
            }
        }
    
        void Update()
        {
            // Toggle状態に関わらず、トランスフォーム演出を常に実行
            if (buttonText != null)
            {
                // Same easing as the plain mover: about a sixth of the remaining gap per frame at
                // 60 fps with speed 10.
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
                UpdateTextPosition();
            }
        }
    
        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                isPressed = false;
                // Releasing does not raise the label while the toggle is on, because
                // UpdateTextPosition combines both conditions.
                UpdateTextPosition();
            }
        }
    
        public void OnToggleValueChanged(bool isOn)
        {
            UpdateTextPosition();
        }
    
        private void UpdateTextPosition()
        {
            // The label goes down if either condition holds. Toggle off and pressed: down.
            // Released: back up. Toggle on: stays down whether pressed or not.
            bool shouldBeDown = false;
            
            // Toggleがオンの場合はテキストを下に移動
            if (toggle != null && toggle.isOn)
            {
                shouldBeDown = true;
            }
            
            // ボタンを押している間はテキストを下に移動
            if (isPressed)
            {
                shouldBeDown = true;
            }
            
            // 目標位置を設定（Updateで徐々に移動）
            if (shouldBeDown)
            {
                targetPosition = originalPosition + Vector3.down * moveDistance;
            }
            else
            {
                targetPosition = originalPosition;
            }
        }
    
        // オブジェクトが破棄される時にイベントリスナーを削除
        void OnDestroy()
        {
            if (toggle != null)
            {
                // This stops the Toggle, which can outlive this component, from calling
                // OnToggleValueChanged after the component is destroyed.
                toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
            }
        }
    }
}
