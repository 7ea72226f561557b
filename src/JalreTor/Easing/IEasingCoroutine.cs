using System;

namespace JalreTor.Easing
{
    /// <summary>
    /// A running easing. The setters return the same coroutine, so they can be chained right
    /// after it is started; they take effect from the next frame on.
    /// </summary>
    public interface IEasingCoroutine
    {
        bool IsActive { get; }

        IEasingCoroutine SetEasing(EasingType easingType);
        IEasingCoroutine SetUnscaledTime(bool unscaledTime);
        IEasingCoroutine SetOnFinish(Action onFinish);

        void Stop();
    }
}
