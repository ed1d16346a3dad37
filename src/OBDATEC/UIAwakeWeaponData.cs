/*
 * Loads the awake weapon list and builds two static lookups from it. One maps weapon index to
 * level to weapon ID, and the other is the set of every listed weapon ID; UIAwakeVertex reads both
 * to choose weapon icons. LoadList returns at once when both exist. Otherwise it runs
 * StartDownloadList on the given MonoBehaviour, which passes the parsed XML nodes to a callback
 * that rebuilds both tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Common;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIAwakeWeaponData
    {
        public static Dictionary<int, Dictionary<int, int>> AwakeIconGroup;
        public static HashSet<int> AwakeWeaponSet;

        public static IEnumerator LoadList(MonoBehaviour mono)
        {
            // Both tables are set together in the callback, so either being null means the list
            // has not loaded.
            if (AwakeIconGroup != null && AwakeWeaponSet != null)
            {
                yield break;
            }

            Action<XmlNodeList> xmlDownloadCallback = (nodeList) =>
            {
                AwakeIconGroup = new Dictionary<int, Dictionary<int, int>>();
                AwakeWeaponSet = new HashSet<int>();
                for (int i = 0; i < nodeList.Count; i++)
                {
                    int weaponID = int.Parse(nodeList[i].InnerText);
                    int weaponIndex = WeaponUtility.GetWeaponIndex(weaponID);
                    int weaponLevel = WeaponUtility.GetWeaponLevel(weaponID);
                    if (!AwakeIconGroup.ContainsKey(weaponIndex))
                    {
                        AwakeIconGroup.Add(weaponIndex, new Dictionary<int, int>());
                    }

                    Dictionary<int, int> weaponLevelToCodeDict = AwakeIconGroup[weaponIndex];
                    if (!weaponLevelToCodeDict.ContainsKey(weaponLevel))
                    {
                        weaponLevelToCodeDict.Add(weaponLevel, weaponID);
                    }

                    if (AwakeWeaponSet.Contains(weaponID))
                    {
                        Debug.LogError("[UIAwakeWeaponData.GetAwakeWeaponIconDict] AwakeWeaponSet contains same weaponID [" + weaponID + "]");
                        continue;
                    }

                    AwakeWeaponSet.Add(weaponID);
                }
            };

            yield return mono.StartCoroutine(StartDownloadList(xmlDownloadCallback));
        }

        private static IEnumerator StartDownloadList(Action<XmlNodeList> callback)
        {
            string filePath = "ResourcesAB/TextAsset/Attribute/";
            string fileName = "AwakeWeaponList";

            UnityEngine.Object file = null;
            // In resource mode the manager must be ready before it is asked for the permanent
            // asset. If that gives nothing, or in other modes, Resources.Load reads the asset from
            // the ResourcesAB path.
            if (ConfigManager.ResourceMode == ResourceModeType.Resource)
            {
                while (!Singleton<ResourceManager>.Instance.Ready)
                {
                    yield return null;
                }

                file = Singleton<ResourceManager>.Instance.GetAsset(ResourceStoreType.StoreForPermanent, fileName);
            }

            if (file == null)
            {
                file = Resources.Load(filePath + fileName);
            }

            TextAsset asset = file as TextAsset;
            XmlDocument doc = new XmlDocument();
            // With no resolver, XmlDocument fetches no external resources such as DTDs or entities
            // while parsing.
            doc.XmlResolver = null;
            doc.LoadXml(asset.text);
            XmlElement root = doc.DocumentElement;
            // Only the root's direct children are passed on.
            XmlNodeList nodeList = root.ChildNodes;
            if (callback != null)
            {
                callback(nodeList);
                callback = null;
            }
        }
    }
}
