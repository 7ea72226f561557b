/*
 * Timeline clip asset for a wave that spawns single enemies at a steady rate. CreatePlayable
 * clones the template behaviour and passes on the rate together with the enemy type, override and
 * circular-spawn settings.
 */
using JalreTor.Easing;
using UnityEngine;
using UnityEngine.Playables;

namespace JalreTor.Timeline
{
    public class ContinuousWave : WaveAsset
    {
        public ContinuousWaveBehavior template;

        [Header("Continuous Settings")]
        [SerializeField, MinAttribute(0.01f)]
        private float continuousSpawnPerSecond = 1f;

        /// <summary>
        /// Half the number of spawns the rate implies over the clip, truncated: 2 per second over
        /// 10 seconds gives 10. ClipDuration is 0 until WaveTrack assigns it.
        /// </summary>
        public override int EnemiesCount => (int)(continuousSpawnPerSecond * ClipDuration / 2);

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<ContinuousWaveBehavior>.Create(graph, template);

            ContinuousWaveBehavior clone = playable.GetBehaviour();
            clone.EnemyType = EnemyType;
            clone.ContinuousSpawnPerSecond = continuousSpawnPerSecond;
            clone.WaveOverride = waveOverride;
            clone.CircularSpawn = circularSpawn;

            return playable;
        }

        private void OnValidate()
        {
            if (continuousSpawnPerSecond < 0) continuousSpawnPerSecond = 0;
        }
    }
}
