using UnityEngine;

namespace JalreTor
{
    /// <summary>
    /// What one wave changes on the enemies it spawns. A wave without one leaves them as they are.
    /// </summary>
    [System.Serializable]
    public class WaveOverride
    {
        [Min(0)] public float speedMultiplier = 1f;
    }
}
