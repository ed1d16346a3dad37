/*
 * Preloads the prefabs listed for the current scene element in MapPreloadData and reports how far
 * it has got as a fraction. StartPreloading first releases whatever the previous run loaded. It
 * then counts the entries of the groups that will be handled and starts the BackgroundPreloading
 * coroutine, which loads one path at a time. Each path loaded is kept in _preloadList so that
 * ReleaseResources can later clear it from ResourceManager.
 */
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class BattleScenePreloader : MonoBehaviour
    {
        /// <summary>
        /// Paths loaded by the last run. ReleaseResources clears each one from ResourceManager and
        /// then empties the list.
        /// </summary>
        private List<string> _preloadList = new List<string>();

        private const string _mobRootPath = "ResourcesAB/Mob/";
        private const string _decorationRootPath = "ResourcesAB/Decoration/";

        private float _total;
        private float _completed;

        public float Progress
        {
            get
            {
                // With nothing to load, progress reads as complete instead of computing 0/0, which
                // gives NaN for floats.
                if (_total == 0)
                {
                    return 1.0f;
                }
                // For example, 3 of 4 entries handled gives 0.75.
                return _completed / _total;
            }
        }

        public void StartPreloading()
        {
            _total = 0.0f;
            _completed = 0.0f;
            // Releasing before loading means that only the current scene element's prefabs stay
            // stored.
            ReleaseResources();
            int sceneElementID = AvatarHelper.Instance.SceneElementID;
            // If the scene element has no preload data, no coroutine starts and _total stays 0, so
            // Progress reports 1 at once.
            if (MapPreloadData.Data.ContainsKey(sceneElementID))
            {
                foreach (KeyValuePair<string, HashSet<int>> data in MapPreloadData.Data[sceneElementID].SceneData)
                {
                    // Only the "Mob" and "DecorationSetting" groups are loaded and advance
                    // _completed, so only they count toward the total.
                    if (data.Key == "Mob" || data.Key == "DecorationSetting")
                        _total += data.Value.Count;
                }
                StartCoroutine(BackgroundPreloading(MapPreloadData.Data[sceneElementID]));
            }
        }

        public void ReleaseResources()
        {
            foreach (var item in _preloadList)
            {
                Singleton<ResourceManager>.Instance.ClearResourceStoreSpec(item);
            }
            _preloadList.Clear();
        }

        IEnumerator BackgroundPreloading(MapPreloadData preloadData)
        {
            // Passed to every Load call. It is false only when the resource mode is Resource.
            bool useAB = ConfigManager.ResourceMode != global::Common.ResourceModeType.Resource;
            foreach (KeyValuePair<string, HashSet<int>> group in preloadData.SceneData)
            {
                switch (group.Key)
                {
                    case "Mob":
                        foreach (int mobId in group.Value)
                        {
                            if (MobMainData.Data.ContainsKey(mobId))
                            {
                                int modelId = MobMainData.Data[mobId].ModelId;
                                string path = _mobRootPath + modelId.ToString() + ".prefab";
                                // Yielding on each Load makes the loads run one after another. The
                                // path is recorded only after its load has been waited on.
                                yield return Singleton<ResourceManager>.Instance.Load(useAB, path, false);
                                _preloadList.Add(path);
                            }
                            // This is counted even when the mob ID has no MobMainData entry, so
                            // Progress can still reach 1.
                            _completed++;
                        }
                        break;
                    case "DecorationSetting":
                        foreach (int mobId in group.Value)
                        {
                            if (MobMainData.Data.ContainsKey(mobId))
                            {
                                int modelId = MobMainData.Data[mobId].ModelId;
                                string path = _mobRootPath + modelId.ToString() + ".prefab";
                                yield return Singleton<ResourceManager>.Instance.Load(useAB, path, false);
                                _preloadList.Add(path);
                            }
                            _completed++;
                        }
                        break;
                }
            }
        }
    }
}
