// Stand-in for the Unity engine (AudioSource, AudioListener, AudioClip): not the project's own code.
// Nothing is heard; a source keeps what it plays (clip, one-shots) and for how long, so the host
// can see it.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
        public float length { get; set; } = 1f;
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
        public int samples => (int)(length * frequency);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip(name, (float)lengthSamples / frequency) { channels = channels, frequency = frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        private float volumeField = 1f;
        private float startedAt = -1f;
        private bool paused;

        /// <summary>Every clip started on this source (Play or PlayOneShot), in order.</summary>
        public readonly List<AudioClip> Played = new List<AudioClip>();

        public AudioClip clip { get; set; }
        public float volume { get => volumeField; set => volumeField = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float time { get => isPlaying || paused ? (Time.time - startedAt) : 0f; set => startedAt = Time.time - value; }
        public bool isPlaying => startedAt >= 0f && !paused && clip != null && (loop || Time.time - startedAt < clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)));

        public void Play()
        {
            if (clip == null) return;
            startedAt = Time.time; paused = false;
            Played.Add(clip);
        }
        public void PlayDelayed(float delay) { Play(); startedAt += delay; }
        public void Stop() { startedAt = -1f; paused = false; }
        public void Pause() { if (isPlaying) paused = true; }
        public void UnPause() => paused = false;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) Played.Add(clip); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
    }

    public sealed class AudioListener : Behaviour
    {
        private static float volumeField = 1f;
        public static float volume { get => volumeField; set => volumeField = Mathf.Clamp01(value); }
        public static bool pause { get; set; }
    }
}
