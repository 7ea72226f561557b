// Stand-in for the Unity engine (UnityEngine.Video.VideoClip): not the project's own code.
// A clip the host registers (Host.RegisterAsset) with its size, length and frame rate.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public VideoClip(string name, uint width = 1920, uint height = 1080, double length = 10.0, double frameRate = 30.0)
        {
            this.name = name; this.width = width; this.height = height; this.length = length; this.frameRate = frameRate;
        }
        public uint width { get; }
        public uint height { get; }
        public double length { get; }
        public double frameRate { get; }
    }
}
