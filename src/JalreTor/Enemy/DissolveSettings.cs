/*
 * Holds designer-set values for an enemy dissolve: length in seconds, tint and curve, all exposed
 * read-only.
 */
using UnityEngine;

namespace JalreTor.Enemy
{
    [CreateAssetMenu(fileName = "Enemy Dissolve Settings", menuName = "Custom/Enemy/Dissolve Settings")]
    public class DissolveSettings : ScriptableObject
    {
        [SerializeField] float duration = 0.5f;
        [SerializeField] Color dissolveColor = Color.black;
        [SerializeField] AnimationCurve dissolveCurve;

        public float Duration => duration;
        public Color DissolveColor => dissolveColor;
        public AnimationCurve DissolveCurve => dissolveCurve;
    }
}
