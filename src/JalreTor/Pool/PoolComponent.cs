using System.Collections.Generic;
using UnityEngine;

namespace JalreTor.Pool
{
    /// <summary>
    /// Copies of a prefab with component T, made ahead and handed out again. An entity whose
    /// object is inactive counts as free, so a user gives one back by deactivating it.
    /// </summary>
    public class PoolComponent<T> where T : Component
    {
        private readonly GameObject prefab;
        private readonly List<T> entities = new List<T>();

        public PoolComponent(GameObject prefab, int startingSize)
        {
            this.prefab = prefab;
            for (int i = 0; i < startingSize; i++)
            {
                CreateEntity().gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A free entity is activated and returned; when none is free, a new copy is made.
        /// </summary>
        public T GetEntity()
        {
            foreach (var entity in entities)
            {
                if (entity != null && !entity.gameObject.activeSelf)
                {
                    entity.gameObject.SetActive(true);
                    return entity;
                }
            }

            return CreateEntity();
        }

        public void Destroy()
        {
            foreach (var entity in entities)
            {
                if (entity != null) Object.Destroy(entity.gameObject);
            }
            entities.Clear();
        }

        private T CreateEntity()
        {
            var entity = Object.Instantiate(prefab).GetComponent<T>();
            entities.Add(entity);
            return entity;
        }
    }
}
