// Stand-in for the platformer kit's object poolers: a simple pooler hands out an inactive copy of its object, making one when
// all are in use; a poolable object turns itself off after its life time.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
    public abstract class ObjectPooler : MonoBehaviour
    {
        public abstract GameObject GetPooledGameObject();
    }

    public class SimpleObjectPooler : ObjectPooler
    {
        public GameObject GameObjectToPool;
        public int PoolSize = 10;
        protected List<GameObject> _pooledGameObjects;

        protected virtual void Awake()
        {
            _pooledGameObjects = new List<GameObject>();
            for (int i = 0; i < PoolSize; i++)
            {
                AddOneObjectToThePool();
            }
        }

        protected virtual GameObject AddOneObjectToThePool()
        {
            GameObject copy = Instantiate(GameObjectToPool);
            copy.SetActive(false);
            copy.name = GameObjectToPool.name + "-" + _pooledGameObjects.Count;
            _pooledGameObjects.Add(copy);
            return copy;
        }

        public override GameObject GetPooledGameObject()
        {
            _pooledGameObjects.RemoveAll(go => go == null);
            foreach (GameObject pooled in _pooledGameObjects)
            {
                if (!pooled.activeInHierarchy)
                {
                    return pooled;
                }
            }
            return AddOneObjectToThePool();
        }
    }

    public class PoolableObject : MonoBehaviour
    {
        /// <summary>Seconds before the object turns itself off again; 0 keeps it on.</summary>
        public float LifeTime;
        float _lifeLeft;

        protected virtual void OnEnable()
        {
            _lifeLeft = LifeTime;
        }

        protected virtual void Update()
        {
            if (LifeTime > 0f && (_lifeLeft -= Time.deltaTime) <= 0f)
            {
                gameObject.SetActive(false);
            }
        }

        public virtual void TriggerOnSpawnComplete()
        {
        }
    }
}
