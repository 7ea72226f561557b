// Stand-in for the Unity engine (UnityEngine.Timeline.TrackAsset): not the project's own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>A track of a timeline: its clips, of the asset types its TrackClipType attributes accept.</summary>
    public abstract class TrackAsset : PlayableAsset
    {
        private readonly List<TimelineClip> clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() => clips;

        /// <summary>Adds a clip with a new asset of type T; a type the track does not accept throws.</summary>
        public TimelineClip CreateClip<T>() where T : PlayableAsset => CreateClip(typeof(T));

        public TimelineClip CreateClip(Type assetType)
        {
            if (!GetType().GetCustomAttributes<TrackClipTypeAttribute>(true).Any(a => a.inspectedType.IsAssignableFrom(assetType)))
                throw new InvalidOperationException($"Clips of type {assetType} are not permitted on tracks of type {GetType()}");
            var asset = ScriptableObject.CreateInstance(assetType);
            var clip = new TimelineClip { asset = asset, start = clips.Count == 0 ? 0 : clips.Max(c => c.end), duration = 1 };
            clips.Add(clip);
            return clip;
        }

        /// <summary>Creates the playable of one clip from its asset.</summary>
        protected virtual Playable CreatePlayable(PlayableGraph graph, GameObject gameObject, TimelineClip clip)
        {
            var asset = clip.asset as PlayableAsset;
            return asset != null ? asset.CreatePlayable(graph, gameObject) : Playable.Null;
        }

        internal Playable CreateClipPlayable(PlayableGraph graph, GameObject gameObject, TimelineClip clip) => CreatePlayable(graph, gameObject, clip);
    }
}
