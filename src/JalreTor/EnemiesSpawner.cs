using JalreTor.Pool;
using System.Collections.Generic;
using UnityEngine;

namespace JalreTor
{
    /// <summary>
    /// Takes enemies of a kind from its pools and brings them onto the field.
    /// </summary>
    public class EnemiesSpawner : MonoBehaviour
    {
        [System.Serializable]
        public class EnemyPrefab
        {
            public EnemyType type;
            public GameObject prefab;
        }

        [SerializeField] List<EnemyPrefab> enemyPrefabs = new List<EnemyPrefab>();
        [SerializeField] int poolSize = 10;
        [SerializeField] float circleRadius = 8f;

        private Dictionary<EnemyType, PoolComponent<EnemyBehavior>> pools = new Dictionary<EnemyType, PoolComponent<EnemyBehavior>>();

        private void Awake()
        {
            foreach (var enemyPrefab in enemyPrefabs)
            {
                pools[enemyPrefab.type] = new PoolComponent<EnemyBehavior>(enemyPrefab.prefab, poolSize);
            }
        }

        /// <summary>
        /// Places count enemies at random points of the field's border, or evenly on a circle around
        /// the player, and plays them. Returns the enemies it spawned.
        /// </summary>
        public List<EnemyBehavior> Spawn(EnemyType enemyType, WaveOverride waveOverride, bool circular, int count)
        {
            var spawned = new List<EnemyBehavior>();

            if (!pools.TryGetValue(enemyType, out var pool))
            {
                Debug.LogError($"EnemiesSpawner: no prefab for {enemyType}");
                return spawned;
            }

            float startAngle = Random.Range(0f, 360f);
            for (int i = 0; i < count; i++)
            {
                Vector2 position;
                if (circular)
                {
                    Vector2 direction = Quaternion.Euler(0, 0, startAngle + 360f * i / count) * Vector3.up;
                    position = PlayerBehavior.CenterPosition + direction * circleRadius;
                }
                else
                {
                    position = StageController.FieldManager.GetRandomBorderPosition();
                }

                var enemy = pool.GetEntity();
                enemy.transform.position = position;
                enemy.WaveOverride = waveOverride;
                enemy.Play();

                spawned.Add(enemy);
            }

            return spawned;
        }
    }
}
