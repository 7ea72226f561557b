// Stand-in for the Unity engine (UnityEngine.Playables.PlayableBehaviour): not the project's own code.
namespace UnityEngine.Playables
{
    /// <summary>The logic of a playable: the director calls it as its clip starts and on each frame of the clip.</summary>
    public abstract class PlayableBehaviour
    {
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }

        internal PlayableBehaviour Clone() => (PlayableBehaviour)MemberwiseClone();
    }
}
