using UnityEngine;
using UnityEngine.Playables;

namespace JalreTor.Timeline.Bossfight
{
    /// <summary>
    /// A boss clip: its boss comes onto the field once, when the clip starts.
    /// </summary>
    public class Boss : PlayableAsset
    {
        [SerializeField] EnemyType bossType;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<BossBehavior>.Create(graph);

            BossBehavior behavior = playable.GetBehaviour();
            behavior.EnemyType = bossType;
            behavior.EnemiesCount = 1;

            return playable;
        }
    }
}
