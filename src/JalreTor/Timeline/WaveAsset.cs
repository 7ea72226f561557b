using JalreTor.Easing;
using UnityEngine;
using UnityEngine.Playables;

namespace JalreTor.Timeline
{
    public abstract class WaveAsset : PlayableAsset
    {
        [SerializeField]
        protected WaveOverride waveOverride;

        [SerializeField]
        protected bool circularSpawn;

        /// <summary>
        /// Subclasses derive this estimate in their own way.
        /// </summary>
        public abstract int EnemiesCount { get; }
        /// <summary>
        /// This is not serialized; WaveTrack assigns it each time the graph is built.
        /// </summary>
        public EnemyType EnemyType { get; set; }
        /// <summary>
        /// The length of the clip that holds this asset; WaveTrack assigns it with EnemyType.
        /// </summary>
        public double ClipDuration { get; set; }
    }
}
