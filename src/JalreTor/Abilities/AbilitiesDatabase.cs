using System.Collections.Generic;
using UnityEngine;

namespace JalreTor.Abilities
{
    /// <summary>
    /// The abilities of the game. The character list hands it to each item together with the character.
    /// </summary>
    [CreateAssetMenu(fileName = "Abilities Database", menuName = "Brightfield/Abilities Database")]
    public class AbilitiesDatabase : ScriptableObject
    {
        [SerializeField] List<AbilityData> abilities = new List<AbilityData>();

        public int AbilitiesCount => abilities.Count;

        public AbilityData GetAbility(int index)
        {
            return abilities[index];
        }
    }
}
