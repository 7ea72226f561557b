/*
 * Builds EasingCoroutines that move a UI value from what it holds at the call to a target value,
 * by linear interpolation on the eased progress.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalreTor.Easing
{
    public static class EasingExtensions
    {
        public static IEasingCoroutine DoAlpha(this Image image, float alpha, float duration, float delay = 0f)
        {
            // The start value is read now, not when the delay ends, so a change made during the
            // delay is overwritten by the first step. For example, going from 0.2 to 1, progress
            // 0.5 gives 0.6.
            float startAlpha = image.color.a;
            return new EasingCoroutine(duration, delay, t => image.SetAlpha(Mathf.Lerp(startAlpha, alpha, t)));
        }

        public static IEasingCoroutine DoAlpha(this CanvasGroup canvasGroup, float alpha, float duration, float delay = 0f)
        {
            float startAlpha = canvasGroup.alpha;
            return new EasingCoroutine(duration, delay, t => canvasGroup.alpha = Mathf.Lerp(startAlpha, alpha, t));
        }

        public static IEasingCoroutine DoAnchorPosition(this RectTransform rectTransform, Vector2 position, float duration, float delay = 0f)
        {
            Vector2 startPosition = rectTransform.anchoredPosition;
            return new EasingCoroutine(duration, delay, t => rectTransform.anchoredPosition = Vector2.Lerp(startPosition, position, t));
        }

        public static void SetAlpha(this Image image, float alpha)
        {
            // Color is a struct, so it is copied, changed and assigned back.
            var color = image.color;
            color.a = alpha;
            image.color = color;
        }

        /// <summary>
        /// Safe on a field that was never assigned.
        /// </summary>
        public static void StopIfExists(this IEasingCoroutine coroutine)
        {
            if (coroutine != null) coroutine.Stop();
        }
    }
}
