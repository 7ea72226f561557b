/*
 * Holds sound and music volume levels, each starting at 1, as a save object whose Flush has no
 * pending state to sync.
 */
using JalreTor.Save;
using UnityEngine;

namespace JalreTor.Audio
{
    public class AudioSave : ISave
    {
        [SerializeField] private float soundVolume = 1f;
        [SerializeField] private float musicVolume = 1f;

        public float SoundVolume { get => soundVolume; set => soundVolume = value; }
        public float MusicVolume { get => musicVolume; set => musicVolume = value; }

        public void Flush() { }
    }
}
