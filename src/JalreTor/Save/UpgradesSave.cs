using System.Collections.Generic;
using JalreTor.Upgrades;
using UnityEngine;

namespace JalreTor.Save
{
    /// <summary>
    /// Upgrade levels: the dictionary is the working copy and the two parallel lists are what
    /// gets serialized. A level of -1 means the upgrade was never acquired.
    /// </summary>
    public class UpgradesSave : ISave
    {
        [SerializeField] private List<UpgradeType> upgradeTypes = new List<UpgradeType>();
        [SerializeField] private List<int> upgradeLevels = new List<int>();

        private Dictionary<UpgradeType, int> levels = new Dictionary<UpgradeType, int>();

        /// <summary>
        /// Rebuilds the working copy from the loaded lists. A repeated type keeps its last level.
        /// </summary>
        public void Init()
        {
            levels.Clear();
            for (int i = 0; i < upgradeTypes.Count && i < upgradeLevels.Count; i++)
            {
                levels[upgradeTypes[i]] = upgradeLevels[i];
            }
        }

        public int GetUpgradeLevel(UpgradeType upgradeType)
        {
            return levels.TryGetValue(upgradeType, out int level) ? level : -1;
        }

        public void SetUpgradeLevel(UpgradeType upgradeType, int level)
        {
            levels[upgradeType] = level;
        }

        public void Flush()
        {
            upgradeTypes.Clear();
            upgradeLevels.Clear();
            foreach (var pair in levels)
            {
                upgradeTypes.Add(pair.Key);
                upgradeLevels.Add(pair.Value);
            }
        }
    }
}
