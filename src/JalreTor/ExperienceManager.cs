using UnityEngine;
using UnityEngine.Events;

namespace JalreTor
{
    /// <summary>
    /// The player's XP and level on the stage. Level N needs ExperienceData's xp of id N - 1; what
    /// is left over counts towards the next level. onXpLevelChanged fires once per level gained.
    /// </summary>
    public class ExperienceManager : MonoBehaviour
    {
        [SerializeField] ExperienceData experienceData;
        [SerializeField] ExperienceUI experienceUI;

        public event UnityAction<int> onXpLevelChanged;

        private int level = 1;
        private float xp;

        private void Start()
        {
            Redraw();
        }

        public void AddXP(float amount)
        {
            xp += amount;

            float needed = experienceData.GetXP(level - 1);
            // A requirement of zero or less would level up forever, so it stops here.
            while (needed > 0 && xp >= needed)
            {
                xp -= needed;
                level++;
                onXpLevelChanged?.Invoke(level);

                needed = experienceData.GetXP(level - 1);
            }

            Redraw();
        }

        private void Redraw()
        {
            if (experienceUI == null) return;

            float needed = experienceData.GetXP(level - 1);
            experienceUI.SetProgress(needed > 0 ? xp / needed : 0);
            experienceUI.SetLevelText(level);
        }
    }
}
