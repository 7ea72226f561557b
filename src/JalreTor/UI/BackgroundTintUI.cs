/*
 * Fades a background Image in to a set alpha and back out, or jumps there at once, tracking
 * visibility so a repeated Show or Hide does nothing. The image is enabled before fading in and
 * disabled only when fading out has finished.
 */
using JalreTor.Easing;
using JalreTor.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JalreTor.UI
{
    public class BackgroundTintUI : MonoBehaviour
    {
        [SerializeField] Image image;
        [SerializeField, Range(0f, 1f)] float alpha;
        [SerializeField, Range(0f, 1f)] float duration;

        IEasingCoroutine alphaCoroutine;

        bool isVisible;

        public void Show(bool instantly = false)
        {
            if (isVisible) return;
            // Stops a fade that may still be running, so an unfinished fade in the other direction
            // does not keep changing the alpha.
            alphaCoroutine.StopIfExists();

            image.enabled = true;
            isVisible = true;

            if (instantly)
            {
                image.SetAlpha(alpha);
            }
            else
            {
                // Unscaled time lets the fade run while the game is paused.
                alphaCoroutine = image.DoAlpha(alpha, duration).SetUnscaledTime(true);
            }
        }

        public void Hide(bool instantly = false)
        {
            if (!isVisible) return;
            alphaCoroutine.StopIfExists();

            isVisible = false;

            if (instantly)
            {
                image.SetAlpha(0f);
                image.enabled = false;
            }
            else
            {
                alphaCoroutine = image.DoAlpha(0f, duration).SetUnscaledTime(true).SetOnFinish(() =>
                {
                    // Disabled only after the alpha reaches 0, so the fade-out stays visible.
                    image.enabled = false;
                });
            }
        }

        public bool IsVisible => isVisible;
    }
}
