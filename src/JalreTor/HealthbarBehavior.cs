using UnityEngine;

namespace JalreTor
{
    /// <summary>
    /// The player's health and its bar: the fill is scaled on x by the share of health left.
    /// </summary>
    public class HealthbarBehavior : MonoBehaviour
    {
        [SerializeField] Transform fill;

        private float maxHealth;

        public float Health { get; private set; }

        public bool IsZero => Health <= 0;

        /// <summary>
        /// Fills the bar to the given maximum.
        /// </summary>
        public void Init(float maxHealth)
        {
            this.maxHealth = maxHealth;
            Health = maxHealth;
            Redraw();
        }

        /// <summary>
        /// Health does not go below zero.
        /// </summary>
        public void Subtract(float damage)
        {
            Health = Mathf.Max(0, Health - damage);
            Redraw();
        }

        private void Redraw()
        {
            if (fill == null) return;

            var scale = fill.localScale;
            scale.x = maxHealth > 0 ? Health / maxHealth : 0;
            fill.localScale = scale;
        }
    }
}
