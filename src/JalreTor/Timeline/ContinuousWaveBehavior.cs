/*
 * Spawns one enemy per interval while its clip plays, catching up in a loop when a frame spans
 * several intervals.
 */
using UnityEngine.Playables;

namespace JalreTor.Timeline
{
    public class ContinuousWaveBehavior : WaveBehavior
    {
        public float ContinuousSpawnPerSecond { get; set; }

        private float spawnRate;
        private float lastSpawnTime;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            spawnRate = 1f / ContinuousSpawnPerSecond;
            // Starting one interval before zero makes the first spawn happen as soon as time
            // passes 0. At 2 per second the interval is 0.5, so the next spawn comes once time
            // passes 0.5.
            lastSpawnTime = -spawnRate;
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            float time = (float)playable.GetTime();

            while (lastSpawnTime + spawnRate < time)
            {
                lastSpawnTime += spawnRate;

                StageController.EnemiesSpawner.Spawn(EnemyType, WaveOverride, CircularSpawn, 1);
            }
        }
    }
}
