/*
 * Timeline track type whose clips are Boss playable assets.
 */
using JalreTor.Easing;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace JalreTor.Timeline.Bossfight
{
    [TrackClipType(typeof(Boss))]
    public class BossTrack : TrackAsset
    {
    }
}
