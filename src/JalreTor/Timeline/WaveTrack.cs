/*
 * Timeline track for wave clips that stamps its own enemy type and each clip's duration onto the
 * clip's WaveAsset.
 */
using JalreTor.Easing;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace JalreTor.Timeline
{
    [TrackClipType(typeof(WaveAsset))]
    public class WaveTrack : TrackAsset
    {
        [SerializeField]
        private EnemyType enemyType;

        public EnemyType EnemyType => enemyType;

        protected override Playable CreatePlayable(PlayableGraph graph, GameObject gameObject, TimelineClip clip)
        {
            // These fields are written before base.CreatePlayable builds the clip's playable, so
            // the asset's own CreatePlayable and EnemiesCount see the track's enemy type and the
            // current clip length.
            var asset = clip.asset as WaveAsset;
            if (asset != null)
            {
                asset.EnemyType = enemyType;
                asset.ClipDuration = clip.duration;
            }
            return base.CreatePlayable(graph, gameObject, clip);
        }
    }
}
