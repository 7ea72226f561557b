/*
 * Timeline clip asset that creates a playable carrying a target camera size and an easing type.
 * CreatePlayable builds a fresh CameraControlBehavior, with no template, and stores the two
 * serialized values on it; the behaviour applies them to the camera.
 */
using JalreTor.Easing;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace JalreTor.Timeline
{
    public class CameraControl : PlayableAsset
    {
        [SerializeField]
        private float targetCameraSize = 10f;

        [SerializeField]
        private EasingType easingType;

        // このメソッドによって、Playableの生成＆制御を行います。
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            // タイムラインで実行される本処理を記述したPlayableBehaviourを定義したPlayableを生成する
            var playable = ScriptPlayable<CameraControlBehavior>.Create(graph);

            // Playableに格納されているPlayableBehaviourの初期化を行う
            CameraControlBehavior cameraControlBehavior = playable.GetBehaviour();
            cameraControlBehavior.TargetCameraSize = targetCameraSize;
            cameraControlBehavior.Easing = easingType;

            return playable;
        }
    }
}
