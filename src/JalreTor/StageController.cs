using JalreTor.Abilities;
using JalreTor.Abilities.UI;
using JalreTor.UI;
using UnityEngine;

namespace JalreTor
{
    /// <summary>
    /// The stage's controller. It hands out the field, the spawner and the ability manager to the
    /// waves and enemies, and opens the abilities window with the weapon choice at the start and on
    /// each level up. When the player dies it pauses the game and shows the stage failed screen.
    /// </summary>
    public class StageController : MonoBehaviour
    {
        [SerializeField] FieldManager fieldManager;
        [SerializeField] EnemiesSpawner enemiesSpawner;
        [SerializeField] AbilityManager abilityManager;
        [SerializeField] ExperienceManager experienceManager;
        [SerializeField] AbilitiesWindowBehavior abilitiesWindow;
        [SerializeField] int levelUpAbilitiesCount = 3;
        [SerializeField] PlayerBehavior player;
        [SerializeField] StageFailedScreen stageFailedScreen;

        public static FieldManager FieldManager { get; private set; }
        public static EnemiesSpawner EnemiesSpawner { get; private set; }
        public static AbilityManager AbilityManager { get; private set; }

        private int pendingLevelUps;
        private bool isWindowOpen;

        private void Awake()
        {
            FieldManager = fieldManager;
            EnemiesSpawner = enemiesSpawner;
            AbilityManager = abilityManager;

            abilitiesWindow.Init();
            abilitiesWindow.onPanelClosed += OnAbilitiesWindowClosed;
            experienceManager.onXpLevelChanged += OnXpLevelChanged;
            if (player != null) player.onPlayerDied += OnPlayerDied;
        }

        /// <summary>
        /// The stage starts with the weapon choice, when there are weapons to offer.
        /// </summary>
        private void Start()
        {
            var weapons = AbilityManager.GetRandomWeaponAbilities(levelUpAbilitiesCount);
            if (weapons.Count == 0) return;

            isWindowOpen = true;
            abilitiesWindow.SetData(weapons);
            abilitiesWindow.Show(false);
        }

        private void OnDestroy()
        {
            experienceManager.onXpLevelChanged -= OnXpLevelChanged;
            if (player != null) player.onPlayerDied -= OnPlayerDied;
        }

        private void OnPlayerDied()
        {
            Time.timeScale = 0f;
            if (stageFailedScreen != null) stageFailedScreen.Show();
        }

        /// <summary>
        /// Level ups that come while the window is open wait for it to close.
        /// </summary>
        private void OnXpLevelChanged(int level)
        {
            pendingLevelUps++;
            if (!isWindowOpen) ShowLevelUpAbilities();
        }

        private void ShowLevelUpAbilities()
        {
            pendingLevelUps--;

            var abilities = AbilityManager.GetRandomLevelUpAbilities(levelUpAbilitiesCount);
            // With nothing left to offer, the level up passes without the window.
            if (abilities.Count == 0)
            {
                pendingLevelUps = 0;
                return;
            }

            isWindowOpen = true;
            abilitiesWindow.SetData(abilities);
            abilitiesWindow.Show(true);
        }

        private void OnAbilitiesWindowClosed()
        {
            isWindowOpen = false;
            if (pendingLevelUps > 0) ShowLevelUpAbilities();
        }
    }
}
