/*
 * Shows experience as a bar that a RectMask2D partly hides, plus a level label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JalreTor
{
    public class ExperienceUI : MonoBehaviour
    {
        [SerializeField] CanvasGroup canvasGroup;
        [SerializeField] RectMask2D rectMask;
        [SerializeField] TMP_Text levelText;

        public void SetProgress(float progress)
        {
            var padding = rectMask.padding;
            // Right padding hides the unfilled share: on a 200-wide mask, progress 0.25 gives a
            // padding of 150.
            padding.z = rectMask.rectTransform.rect.width * (1 - progress);
            rectMask.padding = padding;
        }

        public void SetLevelText(int levelNumber)
        {
            levelText.text = $"Lv {levelNumber}";
        }
    }
}
