// Stand-in for the Unity engine (UnityEngine.Playables: Playable, ScriptPlayable<T>, PlayableGraph,
// FrameData, PlayState): not the project's own code.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    /// <summary>The state of one frame handed to a behaviour.</summary>
    public struct FrameData
    {
    }

    internal sealed class PlayableNode
    {
        public double time;
        public double duration = double.PositiveInfinity;
        public PlayableBehaviour behaviour;
    }

    /// <summary>The graph that holds the playables of one director.</summary>
    public struct PlayableGraph
    {
        internal List<PlayableNode> nodes;

        public static PlayableGraph Create() => new PlayableGraph { nodes = new List<PlayableNode>() };
        public bool IsValid() => nodes != null;
        public void Destroy() => nodes?.Clear();

        internal PlayableNode AddNode(PlayableBehaviour behaviour)
        {
            var node = new PlayableNode { behaviour = behaviour };
            nodes?.Add(node);
            return node;
        }
    }

    public struct Playable
    {
        internal PlayableNode node;

        public static Playable Null => default;
        /// <summary>The local time of the playable: for a clip, the time since the clip's start.</summary>
        public double GetTime() => node?.time ?? 0d;
        internal void SetTime(double time) { if (node != null) node.time = time; }
        public double GetDuration() => node?.duration ?? 0d;
        internal void SetDuration(double duration) { if (node != null) node.duration = duration; }
        internal PlayableBehaviour Behaviour => node?.behaviour;
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        internal PlayableNode node;

        /// <summary>A playable running a new T, or a copy of the template so the template stays unchanged.</summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template = null)
        {
            var behaviour = template != null ? (T)template.Clone() : new T();
            return new ScriptPlayable<T> { node = graph.AddNode(behaviour) };
        }

        public T GetBehaviour() => node?.behaviour as T;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable { node = playable.node };
    }
}
