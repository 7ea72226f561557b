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

        public static SaveManager SaveManager { get; private set; }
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
            VibrationManager = new VibrationManager(SaveManager);
        }
    }
}
