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

        public int Level { get; private set; } = 1;
        public float XP { get; private set; }

        private void Start()
        {
            Redraw();
        }

        public void AddXP(float xp)
        {
            XP += xp;

            float needed = experienceData.GetXP(Level - 1);
            // A requirement of zero or less would level up forever, so it stops here.
            while (needed > 0 && XP >= needed)
            {
                XP -= needed;
                Level++;
                onXpLevelChanged?.Invoke(Level);

                needed = experienceData.GetXP(Level - 1);
            }

            Redraw();
        }

        private void Redraw()
        {
            if (experienceUI == null) return;

            float needed = experienceData.GetXP(Level - 1);
            experienceUI.SetProgress(needed > 0 ? XP / needed : 0);
            experienceUI.SetLevelText(Level);
        }
    }
}
