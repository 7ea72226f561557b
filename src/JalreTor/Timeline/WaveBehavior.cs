/*
 * Base behaviour holding the spawn settings that each wave asset copies in when it creates its
 * playable.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace JalreTor.Timeline
{
    public class WaveBehavior : PlayableBehaviour
    {
        public EnemyType EnemyType { get; set; }
        public int EnemiesCount { get; set; }
        public WaveOverride WaveOverride { get; set; }
        public bool CircularSpawn { get; set; }
    }
}
