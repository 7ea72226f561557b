using JalreTor.Save;
using System.Collections.Generic;
using UnityEngine;

namespace JalreTor.Abilities
{
    /// <summary>
    /// The abilities the player has taken on this stage, and the random offers of the abilities
    /// window. Their levels are kept in the abilities save, which is cleared when the stage starts.
    /// </summary>
    public class AbilityManager : MonoBehaviour
    {
        [SerializeField] AbilitiesDatabase database;

        private AbilitiesSave abilitiesSave;
        private List<AbilityData> aquiredAbilities = new List<AbilityData>();

        private void Awake()
        {
            abilitiesSave = GameController.SaveManager.GetSave<AbilitiesSave>("Abilities Save");

            for (int i = 0; i < database.AbilitiesCount; i++)
            {
                abilitiesSave.SetAbilityLevel(database.GetAbility(i).AbilityType, -1);
            }
        }

        public bool IsAbilityAquired(AbilityType abilityType)
        {
            return aquiredAbilities.Exists(ability => ability.AbilityType == abilityType);
        }

        public void AddAbility(AbilityData abilityData, int level)
        {
            if (!aquiredAbilities.Contains(abilityData)) aquiredAbilities.Add(abilityData);

            abilitiesSave.SetAbilityLevel(abilityData.AbilityType, level);
            abilityData.Upgrade(level);
        }

        /// <summary>
        /// Abilities not taken yet or below their last level; endgame abilities fill up the offer
        /// when there are fewer than count of those.
        /// </summary>
        public List<AbilityData> GetRandomLevelUpAbilities(int count)
        {
            var available = new List<AbilityData>();
            var endgame = new List<AbilityData>();

            for (int i = 0; i < database.AbilitiesCount; i++)
            {
                var ability = database.GetAbility(i);
                if (ability.IsEndgameAbility)
                {
                    endgame.Add(ability);
                }
                else if (!IsAbilityAquired(ability.AbilityType) || abilitiesSave.GetAbilityLevel(ability.AbilityType) < ability.LevelsCount - 1)
                {
                    available.Add(ability);
                }
            }

            var result = PickRandom(available, count);
            if (result.Count < count)
            {
                result.AddRange(PickRandom(endgame, count - result.Count));
            }
            return result;
        }

        /// <summary>
        /// Weapons (active abilities) not taken yet.
        /// </summary>
        public List<AbilityData> GetRandomWeaponAbilities(int count)
        {
            var available = new List<AbilityData>();

            for (int i = 0; i < database.AbilitiesCount; i++)
            {
                var ability = database.GetAbility(i);
                if (ability.IsActiveAbility && !ability.IsEndgameAbility && !IsAbilityAquired(ability.AbilityType))
                {
                    available.Add(ability);
                }
            }

            return PickRandom(available, count);
        }

        private static List<AbilityData> PickRandom(List<AbilityData> abilities, int count)
        {
            var pool = new List<AbilityData>(abilities);
            var result = new List<AbilityData>();

            while (result.Count < count && pool.Count > 0)
            {
                int index = Random.Range(0, pool.Count);
                result.Add(pool[index]);
                pool.RemoveAt(index);
            }
            return result;
        }
    }
}
