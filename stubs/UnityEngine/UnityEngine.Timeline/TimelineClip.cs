// Stand-in for the Unity engine (UnityEngine.Timeline.TimelineClip): not the project's own code.
namespace UnityEngine.Timeline
{
    /// <summary>One clip of a track: its asset plays from start for duration seconds of the timeline.</summary>
    public class TimelineClip
    {
        public Object asset { get; set; }
        public double start { get; set; }
        public double duration { get; set; }
        public double end => start + duration;
    }
}
