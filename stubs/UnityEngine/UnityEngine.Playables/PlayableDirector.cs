// Stand-in for the Unity engine (UnityEngine.Playables.PlayableDirector): not the project's own code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    /// <summary>
    /// Plays a timeline over the frames on scaled time: each clip's playable is created when the
    /// director starts playing; while the time is inside a clip, its behaviour gets OnBehaviourPlay
    /// once as the time enters the clip and ProcessFrame every frame. At the end the director stops.
    /// </summary>
    public class PlayableDirector : MonoBehaviour
    {
        private class ClipState
        {
            public TimelineClip clip;
            public Playable playable;
            public bool playing;
        }

        private readonly List<ClipState> clips = new List<ClipState>();
        private PlayableGraph graph;

        public PlayableAsset playableAsset { get; set; }
        public bool playOnAwake { get; set; } = true;
        public PlayState state { get; private set; } = PlayState.Paused;
        public double time { get; set; }
        public double duration => playableAsset != null ? playableAsset.duration : 0d;

        private void Start()
        {
            if (playOnAwake && playableAsset != null && state != PlayState.Playing) Play();
        }

        public void Play()
        {
            if (playableAsset == null) return;
            if (!graph.IsValid()) RebuildGraph();
            state = PlayState.Playing;
        }

        public void Stop()
        {
            clips.Clear();
            graph.Destroy();
            graph = default;
            state = PlayState.Paused;
            time = 0d;
        }

        private void RebuildGraph()
        {
            clips.Clear();
            graph = PlayableGraph.Create();
            if (playableAsset is TimelineAsset timeline)
                foreach (var track in timeline.GetOutputTracks())
                    foreach (var clip in track.GetClips())
                    {
                        var playable = track.CreateClipPlayable(graph, gameObject, clip);
                        playable.SetDuration(clip.duration);
                        clips.Add(new ClipState { clip = clip, playable = playable });
                    }
        }

        /// <summary>Runs the clips at the current time without advancing it.</summary>
        public void Evaluate()
        {
            if (!graph.IsValid()) RebuildGraph();
            var info = new FrameData();
            foreach (var c in clips.ToList())
            {
                bool inside = time >= c.clip.start && time < c.clip.end;
                if (!inside)
                {
                    c.playing = false;
                    continue;
                }
                c.playable.SetTime(time - c.clip.start);
                var behaviour = c.playable.Behaviour;
                if (!c.playing)
                {
                    c.playing = true;
                    behaviour?.OnBehaviourPlay(c.playable, info);
                }
                behaviour?.ProcessFrame(c.playable, info, null);
            }
        }

        private void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            Evaluate();
            if (time >= duration) Stop();
        }
    }
}
