/*
 * Stores the XP needed for each level. OnValidate rebuilds the table for each level after the
 * first as the previous level's xp times a multiplier, reusing the last positive multiplier when a
 * level's value is zero or less. GetXP reads the table and clamps indexes past the end to the last
 * level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalreTor
{
    [CreateAssetMenu(fileName = "Experience Data", menuName = "Brightfield/Experience Data")]
    public class ExperienceData : ScriptableObject
    {
        public List<ExperienceDataLevel> levels;

        public float GetXP(int levelId)
        {
            if (levelId >= levels.Count)
                levelId = levels.Count - 1;

            return levels[levelId].xp;
        }

        private void OnValidate()
        {
            if (levels == null || levels.Count <= 0)
                return;

            var multiplier = levels[0].multiplier;
            for (int i = 1; i < levels.Count; i++)
            {
                var prevLevel = levels[i - 1];
                var currentLevel = levels[i];

                var currentMultiplier = currentLevel.multiplier;
                if (currentMultiplier <= 0)
                {
                    currentMultiplier = multiplier;
                }
                else
                {
                    multiplier = currentMultiplier;
                }

                // Example: level 0 has xp 100 and multiplier 1.5, level 1 has multiplier 0 and
                // gets 150, and level 2 has multiplier 2 and gets 300.
                currentLevel.xp = prevLevel.xp * currentMultiplier;
                // The element is written back so the change reaches the list even if
                // ExperienceDataLevel is a value type.
                levels[i] = currentLevel;
            }
        }
    }
}
