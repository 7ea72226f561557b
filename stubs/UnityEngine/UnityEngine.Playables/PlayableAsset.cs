// Stand-in for the Unity engine (UnityEngine.Playables.PlayableAsset): not the project's own code.
namespace UnityEngine.Playables
{
    /// <summary>An asset that creates a playable in a graph; a clip of a timeline holds one.</summary>
    public abstract class PlayableAsset : ScriptableObject
    {
        /// <summary>The asset's own duration: unbounded unless a subclass says otherwise.</summary>
        public virtual double duration => double.PositiveInfinity;

        public virtual Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;
    }
}
