/*
 * Asset holding the list of upgrade definitions, which can be read by list position or by upgrade
 * type.
 */
using JalreTor.Extensions;
using System.Collections.Generic;
using UnityEngine;

namespace JalreTor.Upgrades
{
    [CreateAssetMenu(fileName = "Upgrades", menuName = "October/Upgrades/Upgrades Database")]
    public class UpgradesDatabase : ScriptableObject
    {
        [SerializeField] private List<UpgradeData> upgrades;

        public int UpgradesCount
        {
            get { return upgrades.Count; }
        }

        public UpgradeData GetUpgrade(int index)
        {
            // List indexing throws ArgumentOutOfRangeException for any index outside 0 to
            // UpgradesCount - 1.
            return upgrades[index];
        }

        public UpgradeData GetUpgrade(UpgradeType upgradeType)
        {
            // Returns the first entry whose type matches, so later duplicates are never found, and
            // returns null when there is no match.
            foreach(var upgrade in upgrades)
            {
                if (upgrade.UpgradeType == upgradeType) return upgrade;
            }

            return null;
        }
    }
}
