/*
 * Plays one-shot sounds and a looping music track from AudioSources added to a single holder
 * object, and reads both volumes from AudioSave and writes them back to it. Sounds are looked up
 * by the string hash of the clip name, and the public hash constants match clips named Cursor,
 * Button Click, Cancel and Reload. A sound's volume is fixed when it starts, while the music
 * volume follows every change at once.
 */
using System.Collections.Generic;
using JalreTor.Save;
using UnityEngine;

namespace JalreTor.Audio
{
    /// <summary>
    /// Plays the game's sounds and its music on AudioSources of the GameController's object.
    /// Sounds are found by the hash of their clip's name, and both volumes are kept in AudioSave.
    /// </summary>
    public class AudioManager
    {
        /// <summary>
        /// These use the same string.GetHashCode as the clip keys below within one run, so
        /// PlaySound(CURSOR_HASH) finds a clip named Cursor.
        /// </summary>
        public static readonly int CURSOR_HASH = "Cursor".GetHashCode();
        public static readonly int BUTTON_CLICK_HASH = "Button Click".GetHashCode();
        public static readonly int CANCEL_HASH = "Cancel".GetHashCode();
        public static readonly int RELOAD_HASH = "Reload".GetHashCode();

        private readonly SaveManager saveManager;
        private readonly AudioSave save;
        private readonly GameObject sourcesHolder;
        private readonly Dictionary<int, AudioClip> sounds = new Dictionary<int, AudioClip>();
        private readonly List<AudioSource> soundSources = new List<AudioSource>();
        private readonly AudioSource musicSource;

        public AudioManager(SaveManager saveManager, GameObject sourcesHolder, AudioClip[] soundClips, AudioClip music)
        {
            this.saveManager = saveManager;
            this.sourcesHolder = sourcesHolder;
            save = saveManager.GetSave<AudioSave>("Audio");

            if (soundClips != null)
            {
                foreach (var clip in soundClips)
                {
                    // Null entries are skipped, and when two clips share a name the later one is
                    // kept.
                    if (clip != null) sounds[clip.name.GetHashCode()] = clip;
                }
            }

            // The music source never joins soundSources, so sound playback cannot take it over.
            musicSource = sourcesHolder.AddComponent<AudioSource>();
            musicSource.loop = true;
            musicSource.volume = save.MusicVolume;
            if (music != null)
            {
                musicSource.clip = music;
                // Without a clip the source still exists but stays silent, and its volume still
                // follows MusicVolume.
                musicSource.Play();
            }
        }

        /// <summary>
        /// Applies to sounds started after the change; the setting is written at once.
        /// </summary>
        public float SoundVolume
        {
            get => save.SoundVolume;
            set
            {
                save.SoundVolume = value;
                saveManager.Save(false);
            }
        }

        public float MusicVolume
        {
            get => save.MusicVolume;
            set
            {
                save.MusicVolume = value;
                musicSource.volume = value;
                saveManager.Save(false);
            }
        }

        public void PlaySound(int hash)
        {
            PlaySound(hash, 1f, 1f);
        }

        public void PlaySound(int hash, float volume, float pitch)
        {
            // An unregistered hash only logs a warning and plays nothing.
            if (!sounds.TryGetValue(hash, out var clip))
            {
                Debug.LogWarning($"AudioManager: サウンドが登録されていません (hash: {hash})");
                return;
            }

            PlaySound(clip, volume, pitch);
        }

        /// <summary>
        /// A source that has finished is reused; a new one is added only when all are playing.
        /// </summary>
        public void PlaySound(AudioClip clip, float volume, float pitch)
        {
            if (clip == null) return;

            // Destroyed sources compare equal to null in Unity and are passed over. The list only
            // grows, so it ends up as large as the most sounds that ever played at once.
            var source = soundSources.Find(s => s != null && !s.isPlaying);
            if (source == null)
            {
                source = sourcesHolder.AddComponent<AudioSource>();
                soundSources.Add(source);
            }

            source.clip = clip;
            // The per-call volume is scaled by the saved setting; for example, 0.5 with
            // SoundVolume 0.8 plays at 0.4.
            source.volume = volume * save.SoundVolume;
            source.pitch = pitch;
            source.Play();
        }

        public void StopSound(AudioClip clip)
        {
            foreach (var source in soundSources)
            {
                // Stops every playing source with that clip, not only the latest one.
                if (source != null && source.isPlaying && source.clip == clip) source.Stop();
            }
        }

        public void StopMusic()
        {
            musicSource.Stop();
        }
    }
}
