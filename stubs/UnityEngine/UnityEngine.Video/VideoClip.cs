// Stand-in for the Unity engine (UnityEngine.Video.VideoClip): not the project's own code.
// A clip the host registers (Host.RegisterAsset) with its size, frame rate and length.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public VideoClip() { }
        public VideoClip(string name, uint width = 1920, uint height = 1080, double length = 10.0, double frameRate = 30.0)
        {
            this.name = name; this.width = width; this.height = height; this.length = length; this.frameRate = frameRate;
        }
        public uint width { get; set; } = 1920;
        public uint height { get; set; } = 1080;
        public double length { get; set; } = 10.0;
        public double frameRate { get; set; } = 30.0;
        public ulong frameCount => (ulong)(length * frameRate);
        public ushort audioTrackCount { get; set; } = 1;
        public string originalPath { get; set; } = "";
    }
}
