using System.Collections.Generic;
using JalreTor.Save;
using UnityEngine;

namespace JalreTor
{
    /// <summary>
    /// Ability levels as parallel lists: index i of abilityTypes pairs with index i of levels.
    /// </summary>
    public class AbilitiesSave : ISave
    {
        [SerializeField] private List<AbilityType> abilityTypes = new List<AbilityType>();
        [SerializeField] private List<int> levels = new List<int>();

        /// <summary>
        /// An ability with no record reads -1, the same as not acquired.
        /// </summary>
        public int GetAbilityLevel(AbilityType abilityType)
        {
            int index = abilityTypes.IndexOf(abilityType);
            return index >= 0 ? levels[index] : -1;
        }

        public void SetAbilityLevel(AbilityType abilityType, int level)
        {
            int index = abilityTypes.IndexOf(abilityType);
            if (index >= 0)
            {
                levels[index] = level;
            }
            else
            {
                abilityTypes.Add(abilityType);
                levels.Add(level);
            }
        }

        /// <summary>
        /// Nothing to prepare, because the lists are changed in place.
        /// </summary>
        public void Flush() { }
    }
}
