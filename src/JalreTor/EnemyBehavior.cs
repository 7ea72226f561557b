/*
 * Moves one pooled enemy through Idle, Alive and Dying. Play resets the collider, colour and
 * scale, then eases the scale up from zero. Update walks the enemy towards the player and flips it
 * on x to face that way. Die disables the collider, eases the scale down to zero, and on finish
 * sets Idle and deactivates the object. Both easings share scaleCoroutine, and each stops the
 * previous one first.
 */
using JalreTor.Easing;
using JalreTor.Enemy.States;
using JalreTor.Extensions;
using UnityEngine;

namespace JalreTor
{
    /// <summary>
    /// An enemy of the stage. Play scales it in and sends it towards the player; Die scales it out
    /// and deactivates its object, which gives it back to the spawner's pool.
    /// </summary>
    public class EnemyBehavior : MonoBehaviour
    {
        [SerializeField] Collider2D enemyCollider;
        [SerializeField] SpriteRenderer spriteRenderer;
        [SerializeField] float speed = 1f;
        [SerializeField] float scaleDuration = 0.2f;
        [SerializeField] Color flashColor = Color.white;

        protected IEasingCoroutine scaleCoroutine;

        private Vector3 baseScale;
        private Color baseColor;

        private EnemyState state = EnemyState.Idle;

        public bool IsAlive => state == EnemyState.Alive;
        public bool IsMoving { get; protected set; }
        public WaveOverride WaveOverride { get; set; }

        protected virtual void Awake()
        {
            // Captured once, so every later scale-in ends at the prefab's own scale.
            baseScale = transform.localScale;
            if (spriteRenderer != null) baseColor = spriteRenderer.color;
        }

        public virtual void Play()
        {
            state = EnemyState.Alive;
            IsMoving = true;

            if (enemyCollider != null) enemyCollider.enabled = true;
            if (spriteRenderer != null) spriteRenderer.color = baseColor;

            // Stops any easing still running, so two easings never write the scale at once.
            scaleCoroutine.StopIfExists();
            transform.localScale = Vector3.zero;
            // The scale is baseScale times t, so t = 0.5 gives half size.
            scaleCoroutine = new EasingCoroutine(scaleDuration, 0f, t => transform.localScale = baseScale * t)
                .SetEasing(EasingType.SineOut);
        }

        private void Update()
        {
            if (!IsAlive || !IsMoving) return;

            // A null WaveOverride leaves the speed unchanged; a multiplier of 2 with speed 1
            // covers 2 units per second.
            float multiplier = WaveOverride != null ? WaveOverride.speedMultiplier : 1f;
            Vector2 position = transform.position.XY();
            Vector2 target = PlayerBehavior.CenterPosition;
            // MoveTowards stops at the target instead of passing it.
            transform.position = Vector2.MoveTowards(position, target, speed * multiplier * Time.deltaTime);

            // Faces the way it walks, unless the scale is being animated.
            if (scaleCoroutine == null || !scaleCoroutine.IsActive)
            {
                var scale = transform.localScale;
                // Flips only when the sign of scale.x disagrees with the side the target is on; an
                // equal x leaves it as it is.
                if ((target.x > position.x && scale.x < 0) || (target.x < position.x && scale.x > 0))
                {
                    scale.x *= -1;
                    transform.localScale = scale;
                }
            }
        }

        /// <summary>
        /// A flash tints the sprite while it scales out. A dead enemy does not die again.
        /// </summary>
        protected virtual void Die(bool flash)
        {
            if (!IsAlive) return;

            state = EnemyState.Dying;
            IsMoving = false;

            if (enemyCollider != null) enemyCollider.enabled = false;
            if (flash && spriteRenderer != null) spriteRenderer.color = flashColor;

            scaleCoroutine.StopIfExists();
            // Starts from the current scale, which may be flipped or partway through a scale-in,
            // so the shrink has no jump.
            Vector3 startScale = transform.localScale;
            scaleCoroutine = new EasingCoroutine(scaleDuration, 0f, t => transform.localScale = Vector3.Lerp(startScale, Vector3.zero, t))
                .SetEasing(EasingType.SineIn)
                .SetOnFinish(() =>
                {
                    // Only now is the enemy Idle, and deactivating it makes it free for the pool's
                    // next GetEntity.
                    state = EnemyState.Idle;
                    gameObject.SetActive(false);
                });
        }
    }
}
