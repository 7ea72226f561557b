/*
 * Drives one tween. The constructor starts Run through EasingManager at once, and setters chained
 * right after it still take effect because Run reads nothing before its first yield. Time counts
 * from the start, delay included, on scaled or unscaled time, and the progress goes through Ease
 * before the setter gets it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace JalreTor.Easing
{
    /// <summary>
    /// Waits for the delay, then calls the setter each frame with the eased progress from 0 to 1
    /// over the duration, and calls onFinish after the last step. The first step comes on the
    /// frame after the start, so a zero duration finishes on the next frame.
    /// </summary>
    public class EasingCoroutine : IEasingCoroutine
    {
        private readonly Action<float> setter;
        private readonly float duration;
        private readonly float delay;

        private EasingType easingType = EasingType.Linear;
        private bool unscaledTime;
        private Action onFinish;
        private Coroutine coroutine;

        public bool IsActive { get; private set; }

        public EasingCoroutine(float duration, float delay, Action<float> setter)
        {
            this.duration = duration;
            this.delay = delay;
            this.setter = setter;

            IsActive = true;
            coroutine = EasingManager.StartEasing(Run());
        }

        public IEasingCoroutine SetEasing(EasingType easingType)
        {
            this.easingType = easingType;
            return this;
        }

        public IEasingCoroutine SetUnscaledTime(bool unscaledTime)
        {
            this.unscaledTime = unscaledTime;
            return this;
        }

        public IEasingCoroutine SetOnFinish(Action onFinish)
        {
            this.onFinish = onFinish;
            return this;
        }

        public void Stop()
        {
            // Repeated calls do nothing. A stopped tween never calls onFinish and leaves the value
            // where its last step put it.
            if (!IsActive) return;
            IsActive = false;
            EasingManager.StopEasing(coroutine);
        }

        private IEnumerator Run()
        {
            float time = 0f;
            while (true)
            {
                yield return null;

                // With unscaledTime the tween keeps moving while Time.timeScale is 0.
                time += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
                if (time < delay) continue;

                // For example, with delay 0.5, duration 0.5 and frames of 0.25: time 0.25 is
                // skipped, 0.5 gives 0, 0.75 gives 0.5, and 1.0 gives 1 and ends the tween. A zero
                // or negative duration jumps straight to 1.
                float progress = duration > 0f ? Mathf.Clamp01((time - delay) / duration) : 1f;
                setter?.Invoke(Ease(progress));
                if (progress >= 1f) break;
            }

            IsActive = false;
            onFinish?.Invoke();
        }

        private float Ease(float t)
        {
            switch (easingType)
            {
                case EasingType.SineIn: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case EasingType.SineOut: return Mathf.Sin(t * Mathf.PI / 2f);
                // Maps 0 to 0, 0.5 to 0.5 and 1 to 1, and is slow at both ends.
                case EasingType.SineInOut: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                default: return t;
            }
        }
    }
}
