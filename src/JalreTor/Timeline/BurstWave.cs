/*
 * Timeline clip asset for a wave that spawns enemies in a fixed number of bursts. CreatePlayable
 * clones the template behaviour and copies the track-assigned EnemyType, the burst and per-burst
 * counts, and the inherited override and circular-spawn settings into that clone.
 */
using JalreTor.Easing;
using UnityEngine;
using UnityEngine.Playables;

namespace JalreTor.Timeline
{
    public class BurstWave : WaveAsset
    {
        public BurstWaveBehavior template;

        [Header("Burst Settings")]
        [SerializeField, MinAttribute(1)] private int enemiesCount = 1;
        [SerializeField, MinAttribute(1)] private int burstCount = 1;

        /// <summary>
        /// Reports 1.2 times the per-burst count, truncated to an integer: 5 gives 6, and 1 gives
        /// 1.
        /// </summary>
        public override int EnemiesCount => (int)(enemiesCount * 1.2f);

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<BurstWaveBehavior>.Create(graph, template);

            BurstWaveBehavior clone = playable.GetBehaviour();
            clone.EnemyType = EnemyType;
            clone.BurstCount = burstCount;
            clone.EnemiesCount = enemiesCount;
            clone.WaveOverride = waveOverride;
            clone.CircularSpawn = circularSpawn;

            return playable;
        }

        private void OnValidate()
        {
            if (enemiesCount < 0) enemiesCount = 0;
            if (burstCount < 0) burstCount = 0;
        }
    }
}
