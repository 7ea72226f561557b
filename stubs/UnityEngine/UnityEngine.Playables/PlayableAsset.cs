// Stand-in for the Unity engine (UnityEngine.Playables.PlayableAsset): not the project's own code.
namespace UnityEngine.Playables
{
    /// <summary>An asset that creates a playable in a graph; a clip of a timeline holds one.</summary>
    public abstract class PlayableAsset : ScriptableObject
    {
        internal double clipDuration;

        /// <summary>The duration of the clip that holds this asset.</summary>
        public virtual double duration => clipDuration;

        public virtual Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;
    }
}
