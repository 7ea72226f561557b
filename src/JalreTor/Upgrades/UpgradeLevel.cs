/*
 * Serializable cost and value pair for one upgrade level, read-only to code.
 */
using UnityEngine;

namespace JalreTor.Upgrades
{
    [System.Serializable]
    public class UpgradeLevel
    {
        [SerializeField] private int cost;
        [SerializeField] private float value;

        public int Cost { get { return cost; } }
        public float Value { get { return value; } }
    }
}
