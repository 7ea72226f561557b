/*
 * Spawns its enemies once, when the clip starts, through StageController's spawner; Boss sets the
 * count to one.
 */
using UnityEngine.Playables;

namespace JalreTor.Timeline.Bossfight
{
    public class BossBehavior : WaveBehavior
    {
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            StageController.EnemiesSpawner.Spawn(EnemyType, WaveOverride, CircularSpawn, EnemiesCount);
        }
    }
}
