using UnityEngine;

namespace JalreTor.Abilities
{
    /// <summary>
    /// One ability the player can take on a level up. Active abilities are the weapons; endgame
    /// abilities are offered once nothing else is left and do not level up.
    /// </summary>
    [CreateAssetMenu(fileName = "Ability Data", menuName = "Brightfield/Ability Data")]
    public class AbilityData : ScriptableObject
    {
        [SerializeField] AbilityType abilityType;
        [SerializeField] string title;
        [SerializeField] Sprite icon;
        [SerializeField] bool isActiveAbility;
        [SerializeField] bool isEndgameAbility;
        [SerializeField, Min(1)] int levelsCount = 1;

        public AbilityType AbilityType => abilityType;
        public string Title => title;
        public Sprite Icon => icon;
        public bool IsActiveAbility => isActiveAbility;
        public bool IsEndgameAbility => isEndgameAbility;
        public int LevelsCount => levelsCount;

        /// <summary>
        /// The level the ability runs at on this stage, from 0; -1 until it is taken.
        /// </summary>
        public int Level { get; private set; } = -1;

        public void Upgrade(int level)
        {
            Level = Mathf.Clamp(level, 0, levelsCount - 1);
            Debug.Log($"AbilityData: {title} Lv {Level + 1}");
        }
    }
}
