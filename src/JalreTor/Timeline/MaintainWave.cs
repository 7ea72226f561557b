/*
 * Timeline clip asset that hands a fixed enemy count, along with the enemy type, override and
 * circular-spawn settings, to a clone of its template MaintainWaveBehavior. EnemiesCount reports
 * that count unchanged.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace JalreTor.Timeline
{
    public class MaintainWave : WaveAsset
    {
        [Header("Maintain Settings")]
        [SerializeField, MinAttribute(1)]
        private int enemiesCount = 1;

        public MaintainWaveBehavior template;

        public override int EnemiesCount => enemiesCount;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<MaintainWaveBehavior>.Create(graph, template);

            MaintainWaveBehavior clone = playable.GetBehaviour();
            clone.EnemyType = EnemyType;
            clone.EnemiesCount = enemiesCount;
            clone.WaveOverride = waveOverride;
            clone.CircularSpawn = circularSpawn;

            return playable;
        }

        private void OnValidate()
        {
            if (enemiesCount < 0) enemiesCount = 0;
        }
    }
}
