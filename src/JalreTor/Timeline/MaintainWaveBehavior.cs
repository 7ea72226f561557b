using System.Collections.Generic;
using UnityEngine.Playables;

namespace JalreTor.Timeline
{
    /// <summary>
    /// Keeps EnemiesCount of its own enemies alive while the clip runs: each frame, the enemies that
    /// died leave its list and as many new ones are spawned.
    /// </summary>
    public class MaintainWaveBehavior : WaveBehavior
    {
        private List<EnemyBehavior> enemies = new List<EnemyBehavior>();

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // A new list, so a clone of the template does not share it.
            enemies = new List<EnemyBehavior>();
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            enemies.RemoveAll(enemy => !enemy.IsAlive);

            int missing = EnemiesCount - enemies.Count;
            if (missing > 0)
            {
                enemies.AddRange(StageController.EnemiesSpawner.Spawn(EnemyType, WaveOverride, CircularSpawn, missing));
            }
        }
    }
}
