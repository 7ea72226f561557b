using JalreTor.Extensions;
using JalreTor.Pool;
using System.Collections;
using UnityEngine;

namespace JalreTor.Enemy
{
    /// <summary>
    /// The queen wasp boss. Every shootInterval it starts its shoot animation; the animation's event
    /// calls Shoot through QueenWaspEventsHandler, which fires a fan of stingers at the player.
    /// </summary>
    public class QueenWaspBehavior : EnemyBehavior
    {
        private static readonly int SHOOT_HASH = Animator.StringToHash("Shoot");

        [SerializeField] Animator animator;
        [SerializeField] GameObject projectilePrefab;
        [SerializeField] int projectilesCount = 3;
        [SerializeField] float spreadAngle = 30f;
        [SerializeField] float shootInterval = 3f;

        private PoolComponent<WaspProjectileBehavior> projectilesPool;

        protected override void Awake()
        {
            base.Awake();

            projectilesPool = new PoolComponent<WaspProjectileBehavior>(projectilePrefab, projectilesCount);
        }

        public override void Play()
        {
            base.Play();
            StartCoroutine(ShootingCoroutine());
        }

        private IEnumerator ShootingCoroutine()
        {
            while (IsAlive)
            {
                yield return new WaitForSeconds(shootInterval);

                if (IsAlive && animator != null)
                {
                    animator.SetTrigger(SHOOT_HASH);
                }
            }
        }

        /// <summary>
        /// The middle stinger flies straight at the player; the others spread evenly over
        /// spreadAngle. A dead wasp does not shoot.
        /// </summary>
        public void Shoot()
        {
            if (!IsAlive) return;

            Vector2 direction = (PlayerBehavior.CenterPosition - transform.position.XY()).normalized;

            for (int i = 0; i < projectilesCount; i++)
            {
                float angle = projectilesCount > 1 ? -spreadAngle / 2 + spreadAngle * i / (projectilesCount - 1) : 0;

                var projectile = projectilesPool.GetEntity();
                projectile.transform.position = transform.position;
                projectile.Init(Quaternion.Euler(0, 0, angle) * direction);
            }
        }
    }
}
