using JalreTor.Audio;
using JalreTor.Input;
using JalreTor.Save;
using UnityEngine;

namespace JalreTor
{
    /// <summary>
    /// The start of the stage game, held by the first scene. It stays across scenes and makes the
    /// managers that every window reaches through its static members.
    /// </summary>
    public class GameController : MonoBehaviour
    {
        private static GameController instance;

        [SerializeField] AudioClip[] sounds;
        [SerializeField] AudioClip music;

        public static SaveManager SaveManager { get; private set; }
        public static AudioManager AudioManager { get; private set; }
        public static InputManager InputManager { get; private set; }
        public static VibrationManager VibrationManager { get; private set; }

        /// <summary>
        /// The gold save itself, so a deposit through GetSave&lt;CurrencySave&gt;("gold") shows here.
        /// </summary>
        public static CurrencySave Gold { get; private set; }

        private void Awake()
        {
            // When the first scene is loaded again, its new GameController finds the kept one and
            // goes, so the managers are made only once.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);

            SaveManager = new SaveManager();
            Gold = SaveManager.GetSave<CurrencySave>("gold");
            AudioManager = new AudioManager(SaveManager, gameObject, sounds, music);
            InputManager = new InputManager(SaveManager);
            VibrationManager = new VibrationManager(SaveManager);
        }

        private void Update()
        {
            InputManager.Update();
        }

        public static void StopMusic()
        {
            if (AudioManager != null) AudioManager.StopMusic();
        }
    }
}
