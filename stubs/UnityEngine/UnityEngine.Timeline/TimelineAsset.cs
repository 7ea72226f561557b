// Stand-in for the Unity engine (UnityEngine.Timeline.TimelineAsset): not the project's own code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>A timeline: tracks of clips. A PlayableDirector plays it.</summary>
    public class TimelineAsset : PlayableAsset
    {
        private readonly List<TrackAsset> tracks = new List<TrackAsset>();

        /// <summary>The end of the last clip.</summary>
        public override double duration => tracks.SelectMany(t => t.GetClips()).Select(c => c.end).DefaultIfEmpty(0).Max();

        public IEnumerable<TrackAsset> GetOutputTracks() => tracks;

        public T CreateTrack<T>(string name) where T : TrackAsset
        {
            var track = ScriptableObject.CreateInstance<T>();
            track.name = name ?? typeof(T).Name;
            tracks.Add(track);
            return track;
        }
    }
}
