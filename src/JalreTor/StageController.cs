using JalreTor.Abilities;
using JalreTor.Abilities.UI;
using UnityEngine;

namespace JalreTor
{
    /// <summary>
    /// The stage's controller. It hands out the field, the spawner and the ability manager to the
    /// waves and enemies, and opens the abilities window on each level up.
    /// </summary>
    public class StageController : MonoBehaviour
    {
        [SerializeField] FieldManager fieldManager;
        [SerializeField] EnemiesSpawner enemiesSpawner;
        [SerializeField] AbilityManager abilityManager;
        [SerializeField] ExperienceManager experienceManager;
        [SerializeField] AbilitiesWindowBehavior abilitiesWindow;
        [SerializeField] int levelUpAbilitiesCount = 3;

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
        }

        private void OnDestroy()
        {
            experienceManager.onXpLevelChanged -= OnXpLevelChanged;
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
