using JalreTor.Extensions;
using UnityEngine;

namespace JalreTor.Enemy
{
    /// <summary>
    /// A stinger of the queen wasp: it flies straight on, hurts the player it reaches and goes back
    /// to the pool on a hit or when its lifetime is over.
    /// </summary>
    public class WaspProjectileBehavior : MonoBehaviour
    {
        [SerializeField] float speed = 5f;
        [SerializeField] float damage = 10f;
        [SerializeField] float hitRadius = 0.5f;
        [SerializeField] float lifetime = 5f;

        private Vector2 direction;
        private float time;

        public void Init(Vector2 direction)
        {
            this.direction = direction.normalized;
            time = 0;
        }

        private void Update()
        {
            time += Time.deltaTime;
            transform.position = transform.position.XY() + direction * speed * Time.deltaTime;

            if (PlayerBehavior.Player != null && Vector2.Distance(transform.position.XY(), PlayerBehavior.CenterPosition) <= hitRadius)
            {
                PlayerBehavior.Player.TakeDamage(damage);
                gameObject.SetActive(false);
            }
            else if (time >= lifetime)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
