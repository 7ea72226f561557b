// Stand-in for the Unity engine (UnityEngine.Timeline.TrackClipTypeAttribute): not the project's own code.
using System;

namespace UnityEngine.Timeline
{
    /// <summary>Names the clip asset type a track accepts (that type or a subtype).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;
        public TrackClipTypeAttribute(Type clipClass) { inspectedType = clipClass; }
    }
}
