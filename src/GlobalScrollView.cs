/*
 * Scrolls a ScrollRect vertically with the mouse wheel by adding the wheel delta times
 * scrollSensitivity to normalizedPosition.y, clamped to 0–1. The inside and outside branches apply
 * the same update, so the view scrolls wherever the pointer is.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GlobalScrollView : MonoBehaviour
{
    /// <summary>
    /// normalizedPosition.y runs from 0 at the bottom to 1 at the top, so a wheel step of 0.1 with
    /// sensitivity 1 moves a tenth of the scrollable range.
    /// </summary>
    public float scrollSensitivity = 1f; // マウスホイールの感度を調整

    private ScrollRect scrollRect;
    private RectTransform rectTransform;
    private GraphicRaycaster graphicRaycaster;
    private EventSystem eventSystem;

    private void Start()
    {
        // May be null if no ScrollRect is on this object; Update checks for that before scrolling.
        scrollRect = GetComponent<ScrollRect>();
        rectTransform = GetComponent<RectTransform>();
        graphicRaycaster = GetComponentInParent<GraphicRaycaster>();
        eventSystem = EventSystem.current;
    }

    private void Update()
    {
        // マウスホイールの入力を取得
        float scrollInput = Input.GetAxis("Mouse ScrollWheel");

        // ホイール入力があり、ScrollRect が存在するかを判定
        if (scrollInput != 0 && scrollRect != null)
        {
            // マウスがスクロールビュー内にあるかをチェック
            if (RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition))
            {
                // スクロール位置を計算
                Vector2 scrollPosition = scrollRect.normalizedPosition;
                scrollPosition.y += scrollInput * scrollSensitivity;
                // Keeps the position in range, e.g. 0.95 + 0.1 = 1.05 is clamped to 1.
                scrollPosition.y = Mathf.Clamp01(scrollPosition.y); // 上下制限

                // スクロールの更新
                scrollRect.normalizedPosition = scrollPosition;
            }
            else
            {
                // マウスがスクロールビュー外にあってもスクロールする
                Vector2 scrollPosition = scrollRect.normalizedPosition;
                scrollPosition.y += scrollInput * scrollSensitivity;
                scrollPosition.y = Mathf.Clamp01(scrollPosition.y); // 上下制限

                // スクロールの更新
                scrollRect.normalizedPosition = scrollPosition;
            }
        }
    }
}
