// Stand-in for PoolManager's pool registry (PathologicalGames.SpawnPoolsDict), the type of
// PoolManager.Pools: the live SpawnPools by name. A SpawnPool registers itself in its Awake (under
// its poolName, or its GameObject's name) and leaves in its OnDestroy; Create(name) makes a new
// GameObject named `name` carrying a SpawnPool. Looking up a pool that is missing or destroyed
// throws KeyNotFoundException from the indexer, and answers false from ContainsKey/TryGetValue.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPoolsDict
    {
        private readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                SpawnPool pool;
                if (!TryGetValue(poolName, out pool))
                {
                    throw new KeyNotFoundException("PoolManager: no SpawnPool named '" + poolName + "'. Create it first (PoolManager.Pools.Create).");
                }
                return pool;
            }
        }

        public bool ContainsKey(string poolName)
        {
            SpawnPool pool;
            return TryGetValue(poolName, out pool);
        }

        public bool TryGetValue(string poolName, out SpawnPool pool)
        {
            pool = null;
            if (poolName == null)
            {
                return false;
            }
            SpawnPool found;
            if (!_pools.TryGetValue(poolName, out found))
            {
                return false;
            }
            if (found == null)
            {
                // Its GameObject was destroyed without OnDestroy reaching us.
                _pools.Remove(poolName);
                return false;
            }
            pool = found;
            return true;
        }

        /// <summary>
        ///     Makes a new GameObject named poolName with a SpawnPool and registers it. If a live
        ///     pool already has that name, logs an error and returns that pool.
        /// </summary>
        public SpawnPool Create(string poolName)
        {
            SpawnPool existing;
            if (TryGetValue(poolName, out existing))
            {
                Debug.LogError("PoolManager: a SpawnPool named '" + poolName + "' already exists");
                return existing;
            }
            GameObject owner = new GameObject(poolName);
            SpawnPool pool = owner.AddComponent<SpawnPool>();
            pool.poolName = poolName;
            Add(pool);
            return pool;
        }

        internal void Add(SpawnPool pool)
        {
            SpawnPool existing;
            if (_pools.TryGetValue(pool.poolName, out existing))
            {
                if (ReferenceEquals(existing, pool))
                {
                    return;
                }
                if (existing != null)
                {
                    Debug.LogError("PoolManager: a SpawnPool named '" + pool.poolName + "' already exists; the new one is not registered");
                    return;
                }
            }
            _pools[pool.poolName] = pool;
        }

        internal void Remove(SpawnPool pool)
        {
            SpawnPool existing;
            if (pool.poolName != null && _pools.TryGetValue(pool.poolName, out existing) && ReferenceEquals(existing, pool))
            {
                _pools.Remove(pool.poolName);
            }
        }
    }
}
