/*
 * Static wrapper around PoolManager.Pools that creates the named SpawnPools listed in PoolConfig,
 * and spawns and despawns objects by pool name and resource path. Config loads the XML on first
 * access, and InitPools builds one pool for each listed name that does not exist yet. Spawn first
 * goes through CheckPrefabInPool: when the pool lacks the prefab, that method fetches it from
 * ResourceManager and registers it through PushPrefabToPool with a preload of one. Spawn then
 * spawns by the last segment of the path. A missing pool is logged through CommonLogger and
 * answered with null or no action.
 */
using UnityEngine;
using Zenlebex.Framework.Logging;
using PathologicalGames;

namespace OBDATEC
{
    public class PoolHelper
    {
        private static PoolConfig _config;
        /// <summary>
        /// Created and loaded on first access, then shared by every caller afterwards.
        /// </summary>
        public static PoolConfig Config
        {
            get
            {
                if (_config == null)
                {
                    _config = new PoolConfig();
                    _config.Load();
                }
                return _config;
            }
        }

        public static void InitPools()
        {
            foreach (PoolConfigData data in Config.Data)
            {
                // Names already registered are skipped, so calling InitPools again, or listing a
                // name twice, creates no second pool.
                if (!PoolManager.Pools.ContainsKey(data.Name))
                {
                    GameObject parentObj = null;
                    SpawnPool pool = null;
                    // The pool goes under the owner object only when GameObject.Find locates an
                    // active object with that name; otherwise it is created without a given
                    // parent.
                    if (data.Owner != string.Empty)
                    {
                        parentObj = GameObject.Find(data.Owner);
                    }
                    if (parentObj != null)
                    {
                        pool = PoolManager.Pools.Create(data.Name, parentObj);
                    }
                    else
                    {
                        pool = PoolManager.Pools.Create(data.Name);
                    }
                    pool.dontDestroyOnLoad = data.DontDestroyOnLoad;
                    pool.matchPoolScale = true;

                    // Marking the pool's GameObject with DontDestroyOnLoad keeps it across scene
                    // loads; DespawnAll also leaves such pools alone.
                    if (pool.dontDestroyOnLoad)
                    {
                        Object.DontDestroyOnLoad(pool.gameObject);
                    }
                }
            }
        }

        public static void PushPrefabToPool(string poolName, GameObject prefab, int amount)
        {
            // amount becomes the prefab pool's preloadAmount. If the pool already holds a prefab
            // pool under this prefab's name, only a warning is logged and nothing changes.
            PrefabPool prefabPool = new PrefabPool(prefab.transform);
            prefabPool.preloadAmount = amount;

            if (PoolManager.Pools.ContainsKey(poolName))
            {
                if (!PoolManager.Pools[poolName].prefabPools.ContainsKey(prefabPool.prefab.name))
                {
                    PoolManager.Pools[poolName].CreatePrefabPool(prefabPool);
                }
                else
                {
                    Debug.LogWarning("[PoolHelper.PushPrefabToPool] Pool [" + poolName + "] already have prefabPool [" + prefabPool.prefab.name + "]");
                }
            }
            else
            {
                CommonLogger.Error("[PoolHelper.PushPrefabToPool] Pool [" + poolName + "] is not exist");
            }
        }


        public static GameObject Spawn(string poolName, string resPath)
        {
            return PoolHelper.Spawn(poolName, resPath, Vector3.zero, Quaternion.identity);
        }
        /// <summary>
        /// Unlike the position overload, this one logs its own error when the prefab check fails,
        /// and it spawns the instance under the transform of parent.
        /// </summary>
        public static GameObject Spawn(string poolName, string resPath, GameObject parent)
        {
            if (!PoolHelper.CheckPrefabInPool(poolName, resPath))
            {
                CommonLogger.Error("[PoolHelper.Spawn] Pool [" + poolName + "] has no prefab [" + resPath + "]");
                return null;
            }
            string assetName = PoolHelper.GetAssetName(resPath);
            Transform obj = PoolManager.Pools[poolName].Spawn(assetName, parent.transform);
            return obj == null ? null : obj.gameObject;
        }

        public static GameObject Spawn(string poolName, string resPath, Vector3 pos, Quaternion rot)
        {
            if (!PoolHelper.CheckPrefabInPool(poolName, resPath))
            {
                return null;
            }
            string assetName = PoolHelper.GetAssetName(resPath);
            Transform obj = PoolManager.Pools[poolName].Spawn(assetName, pos, rot);
            return obj == null ? null : obj.gameObject;
        }

        /// <summary>
        /// Without a parent, the instance is moved back under the pool's own transform.
        /// </summary>
        public static void Despawn(string poolName, GameObject obj, GameObject parent = null)
        {
            if (PoolManager.Pools.ContainsKey(poolName))
            {
                PoolManager.Pools[poolName].Despawn(obj.transform, (parent == null) ? PoolManager.Pools[poolName].transform : parent.transform);
            }
            else
            {
                CommonLogger.Error("[PoolHelper.Despawn] Pool [" + poolName + "] is not exist");
            }
        }

        /// <summary>
        /// Passes the delay on to the pool and always uses the pool's transform as the new parent.
        /// </summary>
        public static void Despawn(string poolName, GameObject obj, float delay)
        {
            if (PoolManager.Pools.ContainsKey(poolName))
            {
                PoolManager.Pools[poolName].Despawn(obj.transform, delay, PoolManager.Pools[poolName].transform);
            }
            else
            {
                CommonLogger.Error("[PoolHelper.Despawn] Pool [" + poolName + "] is not exist");
            }
        }

        public static void DespawnAll()
        {
            foreach (SpawnPool pool in PoolManager.Pools.Values)
            {
                if (!pool.dontDestroyOnLoad)
                {
                    pool.DespawnAll();
                }
            }
        }

        public static bool PoolExist(string poolName)
        {
            return PoolManager.Pools.ContainsKey(poolName);
        }

        #region Private Functions
        private static bool CheckPrefabInPool(string poolName, string resPath)
        {
            string assetName = PoolHelper.GetAssetName(resPath);

            if (!PoolManager.Pools.ContainsKey(poolName))
            {
                CommonLogger.Error("[PoolHelper.CheckPrefabInPool] Pool [" + poolName + "] is not exist");
                return false;
            }
            // A prefab missing by asset name is not an error when ResourceManager already holds a
            // GameObject at resPath; that object is then added with a preload amount of one.
            if (!PoolManager.Pools[poolName].prefabs.ContainsKey(assetName))
            {
                Object prefab = ResourceManager.Instance.GetAsset(resPath);
                if (prefab != null && prefab is GameObject)
                {
                    PushPrefabToPool(poolName, prefab as GameObject, 1);
                }
                else
                {
                    CommonLogger.Error("[PoolHelper.CheckPrefabInPool] Prefab [" + assetName + "] is not in pool [" + poolName + "]");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Takes the text after the last slash: Effects/Fire/Boom gives Boom, and a path with no
        /// slash is returned whole because LastIndexOf returns -1 and -1 + 1 is 0.
        /// </summary>
        private static string GetAssetName(string resPath)
        {
            return resPath.Substring(resPath.LastIndexOf("/") + 1);
        }
        #endregion
    }
}
