using JalreTor.Easing;
using UnityEngine;
using UnityEngine.Playables;

namespace JalreTor.Timeline
{
    /// <summary>
    /// Eases the main camera's orthographic size from where it is to TargetCameraSize over what is
    /// left of the clip, on the game's scaled time like the timeline itself.
    /// </summary>
    public class CameraControlBehavior : PlayableBehaviour
    {
        public float TargetCameraSize { get; set; }
        public EasingType Easing { get; set; }

        private IEasingCoroutine easingCoroutine;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            var camera = Camera.main;
            if (camera == null)
            {
                Debug.LogWarning("CameraControlBehavior: no main camera");
                return;
            }

            float startSize = camera.orthographicSize;
            float duration = (float)(playable.GetDuration() - playable.GetTime());

            easingCoroutine.StopIfExists();
            easingCoroutine = new EasingCoroutine(duration, 0f, t => camera.orthographicSize = Mathf.LerpUnclamped(startSize, TargetCameraSize, t))
                .SetEasing(Easing);
        }
    }
}
