/*
 * Keeps one queue of inactive, pre-created GameObjects per prefab name so callers can reuse
 * instances instead of creating and destroying them. The constructor loads and clones each named
 * prefab through the asset bundle manager until every queue holds its configured count.
 * Instantiate takes from the queue or makes a new object when it is empty, Destroy puts an object
 * back into the queue chosen by its name, and ReducePool destroys queued extras beyond the
 * configured count. An object's name is the key that routes it back, so it must match a registered
 * prefab name when Destroy is called.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Belvevik.Kotr.Model.WorldMap
{
    public struct PoolConfig
    {
        public string name;
        public int size;

        public PoolConfig(string name, int size)
        {
            this.name = name;
            this.size = size;
        }
    }

    /// <summary>
    /// Pairs the callback run on each new instance with the number of instances to pre-create,
    /// which is also the floor ReducePool trims each queue down to.
    /// </summary>
    public class GameObjectPoolInitializer
    {
        public Action<GameObject> _initialize;
        public int _count;

        public GameObjectPoolInitializer(Action<GameObject> initializer, int count)
        {
            _initialize = initializer;
            _count = count;
        }
    }

    public class GameObjectPool
    {
        private readonly Dictionary<string, Queue<GameObject>> _cache;
        private readonly Dictionary<string, GameObjectPoolInitializer> _prefabs;
        private readonly List<string> _prefabNames;

        public GameObjectPool(Action<GameObject> initialize, Dictionary<string, GameObjectPoolInitializer> prefabs)
        {
            _prefabs = prefabs;

            // The key snapshot fixes the set of names: only names present here get a queue, and
            // ReducePool walks this same list.
            _prefabNames = new List<string>(_prefabs.Keys);

            _cache = new Dictionary<string, Queue<GameObject>>();

            foreach (var prefab in _prefabNames)
            {
                var queue = new Queue<GameObject>();
                // A count of 0 still registers the name with an empty queue, so Instantiate works
                // for it and simply creates on demand.
                for (var i = 0; i < _prefabs[prefab]._count; i++)
                {
                    queue.Enqueue(MakeNewGameObject(prefab, _prefabs[prefab]._initialize));
                }
                _cache.Add(prefab, queue);
            }
        }

        public GameObject Instantiate(string prefabName)
        {
            Queue<GameObject> queue;
            if (!_cache.TryGetValue(prefabName, out queue))
            {
                throw new InvalidOperationException(string.Format("Cache hasn't been initialized with prefabs called {0}.", prefabName));
            }

            if (queue != null && queue.Count > 0)
            {
                var gameObject = queue.Dequeue();
                // Resets the name so Destroy, which looks up the queue by name, can route the
                // object back even if it was renamed while handed out.
                gameObject.name = prefabName;
                return gameObject;
            }

            // Objects made here are not counted anywhere; once passed to Destroy they join the
            // queue, which can then grow past _count until ReducePool trims it.
            return MakeNewGameObject(prefabName, _prefabs[prefabName]._initialize);
        }

        public void Destroy(GameObject gameObject)
        {
            if (gameObject == null)
            {
                throw new ArgumentNullException("gameObject is null");
            }

            Queue<GameObject> queue;
            // Any object whose name is not a registered prefab name, including one renamed after
            // Instantiate, makes this throw.
            if (!_cache.TryGetValue(gameObject.name, out queue))
            {
                throw new InvalidOperationException(string.Format("Cache hasn't been initialized with prefabs called {0}.", gameObject.name));
            }


            queue.Enqueue(gameObject);
        }

        public void ReducePool()
        {
            foreach (var prefab in _prefabNames)
            {
                Queue<GameObject> queue;
                if (!_cache.TryGetValue(prefab, out queue))
                {
                    throw new InvalidOperationException(string.Format("Cache hasn't been initialized with prefabs called {0}.", prefab));
                }

                // Dequeues from the front, so the oldest queued objects go first: with a count of
                // 5 and 8 queued, three are destroyed and five remain.
                while (queue.Count > _prefabs[prefab]._count)
                {
                    var gameObject = queue.Dequeue();
                    Object.DestroyObject(gameObject);
                }
            }
        }

        /// <summary>
        /// Loads the prefab by name, clones it, names the clone with the key, runs the optional
        /// initializer, then deactivates it, so every object entering a queue starts inactive.
        /// </summary>
        private GameObject MakeNewGameObject(string prefab, Action<GameObject> initializer)
        {
            var dynamicPrefab = ClientSingleton.Instance.AssetBundleManager.ResourcesLoad(prefab, typeof(GameObject));


            var gameObject = (GameObject) Object.Instantiate(dynamicPrefab);
            gameObject.name = prefab;

            if (initializer != null)
            {
                initializer(gameObject);
            }

            gameObject.SetActive(false);
            return gameObject;
        }
    }
}
