/*
 * Timeline track type whose clips are CameraControl assets.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace JalreTor.Timeline
{
    [TrackClipType(typeof(CameraControl))]
    public class CameraTrack : TrackAsset
    {
    }
}
