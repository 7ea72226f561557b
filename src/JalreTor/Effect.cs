/*
 * Pairs an effect kind with a numeric modifier. It can be serialized inline by Unity or built in
 * code, and only the modifier can change afterwards.
 */
using UnityEngine;

namespace JalreTor
{
    [System.Serializable]
    public class Effect
    {
        [SerializeField] private EffectType type;
        [SerializeField] private float modifier;

        public EffectType EffectType => type;
        public float Modifier => modifier;

        /// <summary>
        /// The initializer also runs for the constructor, so effects built in code start true.
        /// There is no setter.
        /// </summary>
        [SerializeField] private bool useOnEnemies = true;
        public bool UseOnEnemies => useOnEnemies;

        public Effect(EffectType type, float modifier)
        {
            this.type = type;
            this.modifier = modifier;
        }

        public void SetModifier(float modifier)
        {
            this.modifier = modifier;
        }
    }
}
