/*
 * Loads the equipment models listed in an encoded avatar dictionary into a caller's role part
 * array, then removes itself. The string is decoded and item IDs above 2 are resolved by gender.
 * Items flagged as hair links are collected for the caller instead of loaded; the rest are
 * deduplicated and downloaded one at a time. Each download's callback writes its model into
 * roleParts by slot, or splits a jumpsuit across the lower and upper body. When all finish, the
 * caller receives the hair-link IDs and the component is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class AvatarSetLoginProperty : MonoBehaviour
    {
        /// <summary>
        /// Resolves one item ID to its gender-specific AvatarData and folder; both stay null when
        /// the ID is not in the avatar group table.
        /// </summary>
        private class AvatarPropertyDownload
        {
            private const string _resourceBasePath = "ResourcesAB/Equipment/";
            private const string _miscAvatarBasePath = "ResourcesAB/MiscEquipment/";

            private string _prefabPath;
            private int _gender;
            private int _newItemID;
            private AvatarData skinData;

            public AvatarPropertyDownload(int itemID, int gender)
            {
                _gender = gender;
                _newItemID = itemID;

                if (BaseData<int, AvatarGroupData>.Data.ContainsKey(itemID))
                {
                    skinData = GetAvatarData();
                    _prefabPath = GetPrefabPath();
                }
            }

            public AvatarData SkinData { get { return skinData; } }
            public string DownloadPath { get { return _prefabPath; } }
            public int NewItemID { get { return _newItemID; } }

            private AvatarData GetAvatarData()
            {
                return AvatarGroupData.GetAvatarDataByGender(_newItemID, _gender);
            }

            private string GetPrefabPath()
            {
                return skinData.EquipPos == 3 || skinData.EquipPos == 2 ? _resourceBasePath : _miscAvatarBasePath;
            }
        }

        /// <summary>
        /// Returns true for a null or empty string or when every decoded value is below 2; one
        /// value of 2 or more makes it non-empty.
        /// </summary>
        public static bool IsDataEmpty(string avatarDict)
        {
            if (string.IsNullOrEmpty(avatarDict))
                return true;

            var dataDict = NormalDictCodec.Decode(avatarDict);

            foreach (var value in dataDict.Values)
            {
                if ((int)value >= 2)
                    return false; // It's not empty. Stop and return false.
            }

            return true;
        }

        public void DownloadAvatarResources(GameObject[] roleParts, string avatarDict, int gender, Action<List<int>> callback)
        {
            StartCoroutine(SetPropertyTemplate(roleParts, avatarDict, gender, callback));
        }

        /// <summary>
        /// Yieldable form for callers that must wait until roleParts is filled and callback has
        /// run.
        /// </summary>
        public IEnumerator DownloadAvatarResourcesAsync(GameObject[] roleParts, string avatarDict, int gender, Action<List<int>> callback)
        {
            yield return StartCoroutine(SetPropertyTemplate(roleParts, avatarDict, gender, callback));
        }

        private IEnumerator SetPropertyTemplate(GameObject[] roleParts, string avatarDict, int gender, Action<List<int>> callback)
        {
            var serverData = NormalDictCodec.Decode(avatarDict);
            var loadDataList = new List<AvatarPropertyDownload>();
            var linkedData = new List<int>();
            var loadDataSet = new HashSet<int>();
            // Runs once at the end: passes the hair-link IDs to the caller, then destroys this
            // component, so each instance serves one request.
            Action callbackWrapper = delegate
            {
                if (callback != null)
                {
                    callback(linkedData);
                    callback = null;
                }
                loadDataList.Clear();
                loadDataList = null;
                Destroy(this);
            };

            var iter = serverData.Keys.GetEnumerator();
            while (iter.MoveNext())
            {
                var itemID = (int)serverData[iter.Current];
                if (itemID <= 2)
                {
                    continue;
                }

                var instance = new AvatarPropertyDownload(itemID, gender);
                if (instance.SkinData == null)
                {
                    continue;
                }

                // Hair-link items are only reported, not deduplicated; the same linked ID under
                // two keys appears twice in linkedData.
                if (instance.SkinData.IsHairLink == 1)
                {
                    linkedData.Add(instance.NewItemID);
                }
                else
                {
                    // Other items download once per item ID, even if several keys carry it.
                    if (loadDataSet.Contains(instance.NewItemID))
                        continue;
                    loadDataSet.Add(instance.NewItemID);
                    loadDataList.Add(instance);
                }
            }

            loadDataSet.Clear();
            loadDataSet = null;
            serverData = null;

            yield return StartCoroutine(StartDownload(roleParts, loadDataList, gender, callbackWrapper));
        }

        private IEnumerator StartDownload(GameObject[] roleParts, List<AvatarPropertyDownload> downloadList, int gender, Action callbackWrapper)
        {
            // Captured by the download lambda and read when it runs, so it holds the EquipPos of
            // the item whose download was started last.
            int downloadType = 0;
            var downloadCallback = new UIPrefabManager.UnityObjectCallback((asset, listParam) =>
            {
                if (asset == null)
                {
                    Zenlebex.Framework.Logging.CommonLogger.Error("[AvatarSetLoginProperty.StartDownload] asset is null");
                    return;
                }

                // The asset name is parsed as a prefab ID and mapped back to an item ID, so assets
                // must be named by their numeric prefab ID.
                int assetPrefabId = int.Parse(asset.name);

                if (!AvatarGroupData.PrefabIDToItemIDDict.ContainsKey(assetPrefabId))
                {
                    Zenlebex.Framework.Logging.CommonLogger.Error("[AvatarSetLoginProperty.StartDownload] asset is null");
                    return;
                }

                int itemID = AvatarGroupData.PrefabIDToItemIDDict[assetPrefabId];
                var avatarData = AvatarGroupData.GetAvatarDataByGender(itemID, gender);

                var go = asset as GameObject;
                if (go == null)
                {
                    Zenlebex.Framework.Logging.CommonLogger.Error("[AvatarSetLoginProperty.StartDownload] asset is not a [GameObject]");
                    return;
                }

                if (avatarData.IsJumpsuit == 1)
                {
                    // Includes inactive children; the first renderer's parent fills the lower body
                    // slot and the second's the upper body, so a jumpsuit prefab needs at least
                    // two renderers.
                    var childrens = go.GetComponentsInChildren<SkinnedMeshRenderer>(true);

                    if (childrens == null || childrens.Length <= 0)
                    {
                        Zenlebex.Framework.Logging.CommonLogger.Error("[AvatarSetLoginProperty.StartDownload] asset is null");
                        return;
                    }

                    roleParts[(int)AvatarPosType.BodyLower] = childrens[0].transform.parent.gameObject;
                    roleParts[(int)AvatarPosType.BodyUpper] = childrens[1].transform.parent.gameObject;
                }
                else
                {
                    // For example, an item with EquipPos 5 sets roleParts[5]; the array is the
                    // caller's, so the caller sees the change.
                    roleParts[(int)downloadType] = go;
                }
            });

            for (int i = 0; i < downloadList.Count; i++)
            {
                var dataInstance = downloadList[i];
                downloadType = dataInstance.SkinData.EquipPos;
                // Downloads start strictly one after another, since each coroutine is awaited
                // before downloadType changes.
                yield return StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(gameObject, downloadCallback, dataInstance.DownloadPath + dataInstance.SkinData.PrefabID.ToString(), true));
            }

            // Waits one more frame before reporting, then drops the wrapper so it cannot run
            // twice.
            yield return null;
            callbackWrapper();
            callbackWrapper = null;
        }
    }
}
