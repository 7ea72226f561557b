// Stand-in for the Unity engine (AudioSource, AudioListener, AudioClip): not the project's own
// code. Nothing is heard; a source plays a clip for the clip's length (at its pitch) unless it
// loops, and keeps the clips it started so the host can see them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
        public float length { get; }
    }

    public sealed class AudioSource : Behaviour
    {
        private float volumeField = 1f;
        private float startedAt = -1f;

        /// <summary>Every clip started on this source (Play or PlayOneShot), in order.</summary>
        public readonly List<AudioClip> Played = new List<AudioClip>();

        public AudioClip clip { get; set; }
        public float volume { get => volumeField; set => volumeField = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => startedAt >= 0f && clip != null && (loop || Time.time - startedAt < clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)));

        public void Play()
        {
            if (clip == null) return;
            startedAt = Time.time;
            Played.Add(clip);
        }
        public void Stop() => startedAt = -1f;
        public void PlayOneShot(AudioClip clip) { if (clip != null) Played.Add(clip); }
    }

    public sealed class AudioListener : Behaviour
    {
        private static float volumeField = 1f;
        /// <summary>The master volume, 0..1.</summary>
        public static float volume { get => volumeField; set => volumeField = Mathf.Clamp01(value); }
    }
}
