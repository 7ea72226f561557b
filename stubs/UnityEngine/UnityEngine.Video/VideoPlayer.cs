// Stand-in for the Unity engine (UnityEngine.Video.VideoPlayer): not the project's own code.
// Prepare makes the player prepared on a later frame (Play prepares first); while playing, time
// advances by deltaTime * playbackSpeed each frame, and the clip loops or ends at its length.
// Nothing is shown or heard: audibleVolume tells the host what would be heard.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoRenderMode { RenderTexture = 2, MaterialOverride }
    public enum VideoAudioOutputMode { None, AudioSource, Direct }
    public enum VideoAspectRatio { FitHorizontally = 2, FitInside }

    public sealed class VideoPlayer : Behaviour
    {
        private VideoClip clipField;
        private bool preparing, prepared, playing, paused;
        private int preparedAtFrame;
        private double time;
        private readonly Dictionary<ushort, float> volumes = new Dictionary<ushort, float>();
        private readonly Dictionary<ushort, bool> tracks = new Dictionary<ushort, bool>();
        private VideoDriver driver;

        /// <summary>A new clip stops the player and drops its preparation.</summary>
        public VideoClip clip
        {
            get => clipField;
            set { if (clipField == value) return; clipField = value; prepared = preparing = playing = paused = false; time = 0; }
        }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; } = true;
        public bool isLooping { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.MaterialOverride;
        public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitHorizontally;
        public RenderTexture targetTexture { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.AudioSource;
        public bool isPrepared => prepared;
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public bool canStep => prepared;
        public double length => clipField != null ? clipField.length : 0.0;
        public ulong frameCount => clipField != null ? (ulong)(clipField.length * clipField.frameRate) : 0;
        public long frame => clipField == null ? -1 : (long)(time * clipField.frameRate);
        public uint width => prepared && clipField != null ? clipField.width : 0;
        public uint height => prepared && clipField != null ? clipField.height : 0;

        public void Prepare()
        {
            if (prepared || preparing || clipField == null) return;
            preparing = true;
            preparedAtFrame = Time.frameCount + 1;
            Driver();
        }

        public void Play()
        {
            if (clipField == null) return;
            paused = false;
            playing = true;
            Prepare();
        }

        public void Stop() { playing = paused = prepared = preparing = false; time = 0; }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) => tracks[trackIndex] = enabled;
        public void SetDirectAudioVolume(ushort trackIndex, float volume) => volumes[trackIndex] = Mathf.Clamp01(volume);

        /// <summary>Host: the volume heard from track 0 (none unless playing with Direct output and the track on).</summary>
        public float audibleVolume =>
            isPlaying && audioOutputMode == VideoAudioOutputMode.Direct && (!tracks.TryGetValue(0, out var on) || on)
                ? (volumes.TryGetValue(0, out var v) ? v : 1f) : 0f;

        private void Driver()
        {
            if (driver == null) { driver = gameObject.AddComponent<VideoDriver>(); driver.player = this; }
        }

        internal void Tick()
        {
            if (!enabled) return;
            if (preparing && Time.frameCount >= preparedAtFrame) { preparing = false; prepared = true; return; }
            if (!prepared || !playing || paused) return;
            time += Time.deltaTime * playbackSpeed;
            if (time >= length && length > 0)
            {
                if (isLooping) time %= length;
                else { time = length; playing = false; }
            }
        }
    }

    /// <summary>Runs the player's frames (the engine's own video update).</summary>
    internal sealed class VideoDriver : MonoBehaviour
    {
        internal VideoPlayer player;
        private void Update() { if (player != null) player.Tick(); }
    }
}
