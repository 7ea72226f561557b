using System.Collections.Generic;
using UnityEngine;

namespace JalreTor.Upgrades
{
    [CreateAssetMenu(fileName = "Upgrade Data", menuName = "October/Upgrades/Upgrade Data")]
    public class UpgradeData : ScriptableObject
    {
        [SerializeField] private UpgradeType upgradeType;
        /// <summary>
        /// The level every save starts from, granted for free. -1 leaves the upgrade unacquired.
        /// </summary>
        [SerializeField] private int devStartLevel = -1;
        [SerializeField] private List<UpgradeLevel> levels;

        public UpgradeType UpgradeType => upgradeType;
        public int DevStartLevel => devStartLevel;
        public int LevelsCount => levels.Count;

        public UpgradeLevel GetLevel(int level)
        {
            return levels[level];
        }
    }
}
