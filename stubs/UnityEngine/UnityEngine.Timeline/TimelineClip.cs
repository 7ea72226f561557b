// Stand-in for the Unity engine (UnityEngine.Timeline.TimelineClip): not the project's own code.
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>One clip of a track: its asset plays from start for duration seconds of the timeline.</summary>
    public class TimelineClip
    {
        private double durationField;

        public Object asset { get; set; }
        public double start { get; set; }
        public double duration
        {
            get => durationField;
            set { durationField = value; if (asset is PlayableAsset a) a.clipDuration = value; }
        }
        public double end => start + duration;
    }
}
