// Stand-in for PathologicalGames PoolManager (PoolManager, SpawnPool, PrefabPool): named pools of
// prefabs. Spawn instantiates a prefab (or takes back one it despawned earlier), activates it and sends
// OnSpawned; Despawn sends OnDespawned, deactivates it and keeps it for the next Spawn.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict : Dictionary<string, SpawnPool>
    {
        public SpawnPool Create(string poolName)
        {
            return Create(poolName, new GameObject(poolName + "Pool"));
        }

        public SpawnPool Create(string poolName, GameObject owner)
        {
            SpawnPool pool = owner.AddComponent<SpawnPool>();
            pool.poolName = poolName;
            this[poolName] = pool;
            return pool;
        }
    }

    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;

        internal readonly List<Transform> despawned = new List<Transform>();

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        /// <summary>
        /// Ignored in this stub; PoolManager's SpawnPool marks its GameObject with
        /// DontDestroyOnLoad in Awake when this is set.
        /// </summary>
        public bool dontDestroyOnLoad;
        public bool matchPoolScale;

        public readonly Dictionary<string, PrefabPool> prefabPools = new Dictionary<string, PrefabPool>();
        public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

        private readonly Dictionary<Transform, PrefabPool> mSpawned = new Dictionary<Transform, PrefabPool>();

        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            // No instances are preloaded here, whatever preloadAmount says; PoolManager creates
            // them when the prefab pool is added. Here the first Spawn instantiates the first
            // copy.
            string name = prefabPool.prefab.name;
            prefabPools[name] = prefabPool;
            prefabs[name] = prefabPool.prefab;
        }

        public Transform Spawn(string prefabName, Transform parent)
        {
            return Spawn(prefabName, Vector3.zero, Quaternion.identity, parent);
        }

        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefabName, pos, rot, transform);
        }

        private Transform Spawn(string prefabName, Vector3 pos, Quaternion rot, Transform parent)
        {
            PrefabPool prefabPool;
            if (!prefabPools.TryGetValue(prefabName, out prefabPool))
            {
                return null;
            }
            Transform inst;
            if (prefabPool.despawned.Count > 0)
            {
                inst = prefabPool.despawned[prefabPool.despawned.Count - 1];
                prefabPool.despawned.RemoveAt(prefabPool.despawned.Count - 1);
            }
            else
            {
                GameObject go = (GameObject)Object.Instantiate(prefabPool.prefab.gameObject);
                go.name = prefabName;
                inst = go.transform;
            }
            inst.parent = parent;
            inst.position = pos;
            inst.rotation = rot;
            if (matchPoolScale)
            {
                inst.localScale = Vector3.one;
            }
            mSpawned[inst] = prefabPool;
            inst.gameObject.SetActive(true);
            inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        public void Despawn(Transform instance)
        {
            Despawn(instance, transform);
        }

        public void Despawn(Transform instance, Transform parent)
        {
            PrefabPool prefabPool;
            if (instance == null || !mSpawned.TryGetValue(instance, out prefabPool))
            {
                return;
            }
            mSpawned.Remove(instance);
            instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(false);
            instance.parent = parent;
            prefabPool.despawned.Add(instance);
        }

        public void Despawn(Transform instance, float seconds, Transform parent)
        {
            StartCoroutine(DespawnLater(instance, seconds, parent));
        }

        private IEnumerator DespawnLater(Transform instance, float seconds, Transform parent)
        {
            yield return new WaitForSeconds(seconds);
            Despawn(instance, parent);
        }

        public void DespawnAll()
        {
            foreach (Transform instance in new List<Transform>(mSpawned.Keys))
            {
                Despawn(instance);
            }
        }

        private void OnDestroy()
        {
            if (PoolManager.Pools.ContainsKey(poolName) && PoolManager.Pools[poolName] == this)
            {
                PoolManager.Pools.Remove(poolName);
            }
        }
    }
}
