namespace JalreTor
{
    /// <summary>
    /// One level of ExperienceData: the XP it needs and the multiplier that derives it from the
    /// level before.
    /// </summary>
    [System.Serializable]
    public struct ExperienceDataLevel
    {
        public float xp;
        public float multiplier;
    }
}
