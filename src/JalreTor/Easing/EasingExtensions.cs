using UnityEngine;

namespace JalreTor.Easing
{
    public static class EasingExtensions
    {
        public static IEasingCoroutine DoAnchorPosition(this RectTransform rectTransform, Vector2 position, float duration, float delay = 0f)
        {
            Vector2 startPosition = rectTransform.anchoredPosition;
            return new EasingCoroutine(duration, delay, t => rectTransform.anchoredPosition = Vector2.Lerp(startPosition, position, t));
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
