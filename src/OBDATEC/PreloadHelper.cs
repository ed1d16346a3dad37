/*
 * Drives the loading of preload groups, which are XML files listing prefabs to load and scene
 * bundles to download, in three coroutine steps on a singleton. LoadPreloadGroups resets the
 * progress counters and parses each listed file into the static _currentPreloadGroups.
 * PreloadToStore then loads each group's prefabs into ResourceManager and downloads its scene
 * bundles, counting successes for PreloadProgress. PreloadToPool finally pushes the loaded
 * GameObjects into their pools through PoolHelper, skipping pools that do not exist yet. Groups
 * named Mob are skipped by both later steps. Each step skips the Effect group once its static flag
 * is set, and it sets that flag the first time it meets the group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    public class PreloadHelper : Zenlebex.Framework.Singleton<PreloadHelper>
    {
        #region Inner Class
        private class PreloadSceneData
        {
            private string _name;

            public PreloadSceneData(string name)
            {
                _name = name;
            }

            public string Name
            {
                get { return _name; }
            }
        }

        private class PreloadPrefabData
        {
            private string _resourcePath;
            private string _poolName;
            private int _amount;

            public PreloadPrefabData(string resPath, int amount, string poolName)
            {
                _resourcePath = resPath;
                _amount = amount;
                _poolName = poolName;
            }

            public string ResourcePath
            {
                get { return _resourcePath; }
            }

            public int Amount
            {
                get { return _amount; }
            }

            public string PoolName
            {
                get { return _poolName; }
            }
        }

        /// <summary>
        /// Parses one group from XML text. The root element's name becomes the group name, a Scenes
        /// child lists scenes by their Name attribute, and a Prefabs child lists entries with
        /// ResourcePath, PoolName and Amount. Any other child is ignored.
        /// </summary>
        private class PreloadGroup
        {
            private string _name;
            private List<PreloadPrefabData> _prefabs;
            private List<PreloadSceneData> _scenes;

            public PreloadGroup(string xmlData)
            {
                Load(xmlData);
            }

            public string Name
            {
                get { return _name; }
            }

            public List<PreloadPrefabData> Prefabs
            {
                get { return _prefabs; }
            }

            public List<PreloadSceneData> Scenes
            {
                get { return _scenes; }
            }

            public void Load(string xmlData)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlData);

                XmlNode rootNode = xmlDoc.DocumentElement;
                _name = rootNode.Name;

                _scenes = new List<PreloadSceneData>();
                _prefabs = new List<PreloadPrefabData>();

                foreach (XmlNode node in rootNode.ChildNodes)
                {
                    if (node.Name == "Scenes")
                    {
                        foreach (XmlNode prefabNode in node.ChildNodes)
                        {
                            string scnName = prefabNode.Attributes["Name"].Value;
                            _scenes.Add(new PreloadSceneData(scnName));
                        }
                    }
                    else if (node.Name == "Prefabs")
                    {
                        foreach (XmlNode prefabNode in node.ChildNodes)
                        {
                            // A missing attribute makes the indexer return null and this line
                            // throw; Amount must parse as an int, or int.Parse throws.
                            string path = prefabNode.Attributes["ResourcePath"].Value;
                            string pool = prefabNode.Attributes["PoolName"].Value;
                            int amount = int.Parse(prefabNode.Attributes["Amount"].Value);
                            _prefabs.Add(new PreloadPrefabData(path, amount, pool));
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// These are static and not reset in this class, so once set, every later PreloadToPool or
        /// PreloadToStore call skips the Effect group.
        /// </summary>
        public static bool IsEffectPreloadToPool;
        public static bool IsEffectPreloadToStore;

        #region Private Members
        private int _preloadingCount;
        private int _preloadingTotal;
        private static List<PreloadGroup> _currentPreloadGroups;
        /// <summary>
        /// Being a set, a bundle added twice is held once; PreloadToStore fills it and
        /// UnloadSceneBundles empties it.
        /// </summary>
        private static HashSet<AssetBundle> _sceneBundles;
        private static HashSet<AssetBundle> SceneBundles
        {
            get
            {
                if (_sceneBundles == null)
                    _sceneBundles = new HashSet<AssetBundle>();
                return _sceneBundles;
            }
        }

        #endregion
        
        #region Public Members
        public System.Action<string> LoadingLogDelegate = (a) => { };
        /// <summary>
        /// The no-op default lets it be called without a null check; it receives the same failure
        /// text that is logged.
        /// </summary>
        public System.Action<string> LoadingFail = (a) => { };
        #endregion

        /// <summary>
        /// Successes over planned items: 3 of 8 gives 0.375, and a zero total reads as finished.
        /// Totals grow as each group starts, so a first group of 5 reaches 5/5 = 1.0 and a second
        /// group of 5 then drops it to 5/10 = 0.5. Failed items are never counted, so one failure
        /// out of 10 ends at 0.9.
        /// </summary>
        public float PreloadProgress
        {
            get
            {
                if (_preloadingTotal == 0 || _preloadingCount > _preloadingTotal)
                    return 1.0f;
                return (float)_preloadingCount / _preloadingTotal;
            }
        }

        #region Functions
        public IEnumerator LoadPreloadGroups(string[] resPaths)
        {
            // Counters and groups are reset before the empty check, so a call with no paths also
            // clears earlier groups and makes both preload steps return at once.
            InitPreloadCounter();

            _currentPreloadGroups = new List<PreloadGroup>();

            if (resPaths.Length == 0)
            {
                yield break;
            }

            while (!ResourceManager.Instance.Ready)
            {
                yield return null;
            }

            // Asset bundles are used in every resource mode except Resource.
            bool useAB = ConfigManager.ResourceMode != global::Common.ResourceModeType.Resource;

            for (int i = 0; i < resPaths.Length; ++i)
            {				
				yield return StartCoroutine(ResourceManager.Instance.Load(useAB, resPaths[i], true, ResourceTagType.None));

                UnityEngine.Object pgdata = ResourceManager.Instance.GetAsset(resPaths[i]);
				
                if (pgdata != null)
                {
                    // The asset must be a TextAsset; any other type makes this cast throw.
                    TextAsset pgdataAsset = (TextAsset)pgdata;
                    PreloadGroup pg = new PreloadGroup(pgdataAsset.text);

                    _currentPreloadGroups.Add(pg);
                }
                else
                {
                    Debug.LogError("[PreloadHelper.LoadPreloadGroups] Load PreloadGroup [" + resPaths[i] + "] failed");
                }
            }
        }

        public IEnumerator PreloadToStore()
        {
            if (_currentPreloadGroups == null || _currentPreloadGroups.Count == 0)
            {
                yield break;
            }

            while (!ResourceManager.Instance.Ready)
            {
                yield return null;
            }

            bool useAB = ConfigManager.ResourceMode != global::Common.ResourceModeType.Resource;

            foreach (PreloadGroup pg in _currentPreloadGroups)
            {
                // One-based position within the group, used only in failure messages.
                int logCount = 0;
                if (pg.Name.CompareTo("Mob") == 0)
                    continue;

                if (pg.Name.CompareTo("Effect") == 0)
                {
                    if (IsEffectPreloadToStore)
                        continue;

                    // In LocalAB mode the effect assets come from
                    // ResourceManager.PreloadEffectAssetAsync instead of the group's own list, and
                    // they are not added to the progress totals.
                    if (ConfigManager.ResourceMode == global::Common.ResourceModeType.LocalAB)
                    {
                        IsEffectPreloadToStore = true;
                        yield return StartCoroutine(ResourceManager.Instance.PreloadEffectAssetAsync(ConfigManager.ResourceMode != global::Common.ResourceModeType.Resource));
                        continue;
                    }
                    IsEffectPreloadToStore = true;
                }

                _preloadingTotal += pg.Prefabs.Count;
                _preloadingTotal += pg.Scenes.Count;

                foreach (PreloadPrefabData prefabData in pg.Prefabs)
                {
                    logCount++;

                    yield return StartCoroutine(ResourceManager.Instance.Load(useAB, prefabData.ResourcePath, true, ResourceTagType.PreloadEffect));

                    // Success is judged by whether ResourceManager holds the asset afterwards; a
                    // miss is reported through LoadingFail and left out of _preloadingCount.
                    if (ResourceManager.Instance.GetAsset(prefabData.ResourcePath) == null)
                    {
                        LoadingFail("[PreloadHelper.PreloadToStore] LoadingFail! Pool: " + prefabData.PoolName + ", " + logCount + "/" + pg.Prefabs.Count + "\nPath: " + prefabData.ResourcePath);
                        Debug.LogError("[PreloadHelper.PreloadToStore] LoadingFail! Pool: " + prefabData.PoolName + ", " + logCount + "/" + pg.Prefabs.Count + "\nPath: " + prefabData.ResourcePath);
                        continue;
                    }

                    _preloadingCount++;
                }

                foreach (PreloadSceneData sceneData in pg.Scenes)
                {
                    // Downloads through ResourceManager, then checks the WWW it keeps for that
                    // scene; a null handle or any error counts as a failure.
                    yield return StartCoroutine(ResourceManager.Instance.DownloadSceneBundle(sceneData.Name));
                    WWW sceneWWW = ResourceManager.Instance.GetSceneBundleWWW(sceneData.Name);

                    if (sceneWWW == null || sceneWWW.error != null)
                    {
                        LoadingFail("[PreloadHelper.PreloadToStore] Scene [" + sceneData.Name + "] download failed");
                        Debug.LogError("[PreloadHelper.PreloadToStore] Scene [" + sceneData.Name + "] download failed");
                        continue;
                    }
                    // The bundle is kept so that UnloadSceneBundles can release it later.
                    SceneBundles.Add(sceneWWW.assetBundle);
                    _preloadingCount++;
                }
                // Runs after each group, so memory held by that group's unreferenced assets is
                // freed before the next group loads.
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
        }

        public IEnumerator PreloadToPool()
        {
            if (_currentPreloadGroups == null || _currentPreloadGroups.Count == 0)
            {
                yield break;
            }

            while (!ResourceManager.Instance.Ready)
            {
                yield return null;
            }

            foreach (PreloadGroup pg in _currentPreloadGroups)
            {
                if (pg.Name.CompareTo("Mob") == 0)
                    continue;

                if (pg.Name.CompareTo("Effect") == 0)
                {
                    if (IsEffectPreloadToPool)
                        continue;
                    // In LocalAB mode the Effect group's entries are not pushed to pools here,
                    // matching PreloadToStore, which loads them through PreloadEffectAssetAsync
                    // instead.
                    if (ConfigManager.ResourceMode == global::Common.ResourceModeType.LocalAB)
                    {
                        IsEffectPreloadToPool = true;
                        continue;
                    }
                    IsEffectPreloadToPool = true;
                }

                foreach (PreloadPrefabData prefabData in pg.Prefabs)
                {
                    UnityEngine.Object prefab = ResourceManager.Instance.GetAsset(prefabData.ResourcePath);
                    if (prefab != null)
                    {
                        // Entries whose asset is not a GameObject, or whose pool has not been
                        // created, are skipped without a message.
                        if (prefab is GameObject && PoolHelper.PoolExist(prefabData.PoolName))
                        {
                            if (prefabData.PoolName.CompareTo("Effect") == 0)
                            {
                                GameObject.DontDestroyOnLoad(prefab);
                            }
                            PoolHelper.PushPrefabToPool(prefabData.PoolName, prefab as GameObject, prefabData.Amount);
                        }
                    }
                    else
                    {
                        Debug.LogError("[PreloadHelper.Preload] Object [" + prefabData.ResourcePath + "] load failed");
                        LoadingFail("[PreloadHelper.Preload] Object [" + prefabData.ResourcePath + "] load failed");
                    }
                }
            }
        }

        public void UnloadSceneBundles()
        {
			foreach (AssetBundle ab in SceneBundles)
			{
				// Unload(true) also destroys the objects already loaded from the bundle, so
				// anything still in use that came from it goes too.
				ab.Unload(true);
			}
			SceneBundles.Clear();
        }

        #region Private Functions
        private void InitPreloadCounter()
        {
            _preloadingCount = 0;
            _preloadingTotal = 0;
        }
        #endregion
        #endregion
    }
}
