// Stand-in for PoolManager's SpawnPool (PathologicalGames.SpawnPool): a MonoBehaviour that keeps
// instances of prefabs for reuse.
//  - Spawn(prefab[, pos, rot][, parent]) reuses a despawned instance of the same prefab if there is
//    one, else makes one through InstanceHandler.InstantiatePrefab. The instance goes under
//    `parent`, or under the pool's `group` (its own transform) when no parent is given. With a
//    position and rotation those are its world pose; without, it takes the prefab's own local
//    pose under the parent (as Instantiate(prefab, parent) does). A reused instance is posed first
//    and activated last, so its OnEnable sees where it is; a new one is already active when made.
//  - Despawn(instance) deactivates it, moves it back under `group` and keeps it for the next Spawn
//    of its prefab.
//  - Instances are only destroyed (through InstanceHandler.DestroyInstance) when the pool is.
// Despawning something this pool did not spawn, or twice, logs a warning and does nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        private sealed class Item
        {
            public GameObject Prefab;
            public Transform Instance;
            public bool Spawned;
        }

        /// <summary>The name the pool is registered under in PoolManager.Pools.</summary>
        public string poolName = "";

        private Transform _group;
        private bool _registered;
        private readonly Dictionary<Transform, Item> _items = new Dictionary<Transform, Item>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<GameObject, List<Item>> _despawned = new Dictionary<GameObject, List<Item>>(ReferenceEqualityComparer.Instance);

        /// <summary>The transform despawned instances (and spawns without a parent) sit under.</summary>
        public Transform group
        {
            get
            {
                if (_group == null)
                {
                    _group = transform;
                }
                return _group;
            }
        }

        private void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
            {
                poolName = gameObject.name;
            }
            _group = transform;
            PoolManager.Pools.Add(this);
            _registered = true;
        }

        private void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
            _registered = false;
            List<Item> items = new List<Item>(_items.Values);
            _items.Clear();
            _despawned.Clear();
            foreach (Item item in items)
            {
                if (item.Instance != null)
                {
                    InstanceHandler.DestroyInstance(item.Instance.gameObject);
                }
            }
        }

        // ---- Spawn --------------------------------------------------------------------------

        public Transform Spawn(Transform prefab)
        {
            return Spawn(PrefabObject(prefab), false, Vector3.zero, Quaternion.identity, null);
        }

        public Transform Spawn(Transform prefab, Transform parent)
        {
            return Spawn(PrefabObject(prefab), false, Vector3.zero, Quaternion.identity, parent);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            return Spawn(PrefabObject(prefab), true, pos, rot, parent);
        }

        private static GameObject PrefabObject(Transform prefab)
        {
            if (prefab == null)
            {
                throw new ArgumentNullException("prefab");
            }
            return prefab.gameObject;
        }

        private Transform Spawn(GameObject prefab, bool positioned, Vector3 pos, Quaternion rot, Transform parent)
        {
            if (prefab == null)
            {
                throw new ArgumentNullException("prefab");
            }
            if (!_registered && !string.IsNullOrEmpty(poolName))
            {
                // Created and used before its Awake ran.
                PoolManager.Pools.Add(this);
                _registered = true;
            }
            Transform prefabTransform = prefab.transform;
            Transform target = parent != null ? parent : group;

            Item item = TakeDespawned(prefab);
            if (item != null)
            {
                Transform reused = item.Instance;
                reused.SetParent(target, false);
                if (positioned)
                {
                    reused.position = pos;
                    reused.rotation = rot;
                }
                else
                {
                    reused.localPosition = prefabTransform.localPosition;
                    reused.localRotation = prefabTransform.localRotation;
                }
                reused.localScale = prefabTransform.localScale;
                item.Spawned = true;
                reused.gameObject.SetActive(true);
                return reused;
            }

            GameObject made = InstanceHandler.InstantiatePrefab(prefab,
                positioned ? pos : prefabTransform.localPosition,
                positioned ? rot : prefabTransform.localRotation);
            if (made == null)
            {
                Debug.LogError("SpawnPool " + poolName + ": instantiating '" + prefab.name + "' gave nothing");
                return null;
            }
            Transform instance = made.transform;
            // Positioned: keep the world pose it was made with. Otherwise keep the prefab's local
            // pose, now under the parent.
            instance.SetParent(target, positioned);
            if (positioned)
            {
                instance.localScale = prefabTransform.localScale;
            }
            item = new Item();
            item.Prefab = prefab;
            item.Instance = instance;
            item.Spawned = true;
            _items[instance] = item;
            if (!made.activeSelf)
            {
                made.SetActive(true);
            }
            return instance;
        }

        private Item TakeDespawned(GameObject prefab)
        {
            List<Item> list;
            if (!_despawned.TryGetValue(prefab, out list))
            {
                return null;
            }
            while (list.Count > 0)
            {
                Item item = list[0];
                list.RemoveAt(0);
                if (item.Instance != null)
                {
                    return item;
                }
                // Destroyed behind the pool's back: forget it.
                _items.Remove(item.Instance);
            }
            return null;
        }

        // ---- Despawn ------------------------------------------------------------------------

        public void Despawn(Transform instance)
        {
            if (ReferenceEquals(instance, null))
            {
                Debug.LogWarning("SpawnPool " + poolName + ": Despawn(null)");
                return;
            }
            Item item;
            if (!_items.TryGetValue(instance, out item))
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + NameOf(instance) + " was not spawned by this pool");
                return;
            }
            if (instance == null)
            {
                // Destroyed while spawned.
                _items.Remove(instance);
                return;
            }
            if (!item.Spawned)
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + instance.name + " is already despawned");
                return;
            }
            item.Spawned = false;
            instance.gameObject.SetActive(false);
            instance.SetParent(group, false);
            List<Item> list;
            if (!_despawned.TryGetValue(item.Prefab, out list))
            {
                list = new List<Item>();
                _despawned[item.Prefab] = list;
            }
            list.Add(item);
        }

        /// <summary>True while the instance is out (spawned by this pool and not despawned).</summary>
        public bool IsSpawned(Transform instance)
        {
            Item item;
            return !ReferenceEquals(instance, null) && _items.TryGetValue(instance, out item) && item.Spawned && instance != null;
        }

        private static string NameOf(Transform instance)
        {
            return instance != null ? instance.name : "(destroyed object)";
        }
    }
}
