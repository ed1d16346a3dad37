/*
 * Extension methods that load ConfigData from a Resources text asset and save it back as XML. Load
 * parses the asset's text into the config. If LoadFromHTTP parses as true, it then asks the config
 * to load again over HTTP using VersionID. Save writes each ConfigInfo field as a child of a
 * Config root into that asset's file under the project's Resources folder, clearing a read-only
 * flag first so the write can succeed.
 */
using Common;

using UnityEngine;

using XmlNodeEx;

using System;
using System.Xml;

namespace OBDATEC
{
    public static class ConfigDataExt
    {
        public static void Load(this ConfigData configData)
        {
            // Resources.Load takes the name without an extension, which is why Save appends Ext
            // but this call does not.
            UnityEngine.Object configAsset = Resources.Load(ConfigData.FileName);
            if (configAsset == null)
            {
                Debug.LogError("[ConfigData.Load] found no file name(" + ConfigData.FileName + ") under Resource.");
                return;
            }

            TextAsset configText = configAsset as TextAsset;

            configData.SetContentFromNode(configText.text);

            // Boolean.Parse accepts only true or false, ignoring case and surrounding spaces, and
            // throws on any other text, null included.
            if (!Boolean.Parse(configData.ConfigInfo.LoadFromHTTP))
            {
                Debug.Log("[ConfigData.Load] no need load from http");
                return;
            }

            configData.LoadConfigFromHttp(configData.ConfigInfo.VersionID);
        }

        /// <summary>
        /// In the editor, Application.dataPath is the project's Assets folder, so saves go to
        /// Assets/Resources/.
        /// </summary>
        public static string Path = Application.dataPath + "/Resources/";
        public static void Save(this ConfigData configData)
        {
            string savePath = Path + ConfigData.FileName + ConfigData.Ext;

            XmlDocument xmlDoc = new XmlDocument();
            var root = xmlDoc.CreateElement("Config");
            xmlDoc.AppendChild(root);

            // Each call appends one element, built by CreateNode from key and val, to the root in
            // call order.
            var addNode = new Action<string, string>((key, val) =>
            {
                root.AppendChild(configData.CreateNode(xmlDoc, key, val));
            });

            addNode("ServerIP", configData.ConfigInfo.ServerIP);
            addNode("Port", configData.ConfigInfo.Port);
            addNode("AppName", configData.ConfigInfo.AppName);
            addNode("ResourceMode", configData.ConfigInfo.ResourceMode.ToString());
            addNode("LanguageMode", configData.ConfigInfo.LanguageMode.ToString());
            addNode("VersionID", configData.ConfigInfo.VersionID);
            addNode("FixVersionID", configData.ConfigInfo.FixVersionID);
            addNode("IsAppleReview", configData.ConfigInfo.IsAppleReview);
            addNode("IsTrialVersion", configData.ConfigInfo.IsTrialVersion);
            addNode("IsMarketVersion", configData.ConfigInfo.IsMarketVersion);
            addNode("IsDebugVersion", configData.ConfigInfo.IsDebugVersion);
            addNode("IsUseFello", configData.ConfigInfo.IsUseFello);
            addNode("IsUseMetaps", configData.ConfigInfo.IsUseMetaps);
            addNode("IsUseMGC", configData.ConfigInfo.IsUseMGC);
            addNode("IsUseGarnorexDebug", configData.ConfigInfo.IsUseGarnorexDebug);
            addNode("AssetBundleUrl", configData.ConfigInfo.AssetBundleUrl);
            addNode("NewsHomePageUrl", configData.ConfigInfo.NewsHomePageUrl);
            addNode("LoadFromHTTP", configData.ConfigInfo.LoadFromHTTP);
            addNode("SetupCommand", configData.ConfigInfo.SetupCommand);
            addNode("ConnectionType", configData.ConfigInfo.ConnectionType);
            addNode("NeedTutorial", configData.ConfigInfo.NeedTutorial);

            if (System.IO.File.Exists(savePath))
            {
                // Only the ReadOnly bit is cleared; the file's other attributes are kept.
                System.IO.File.SetAttributes(savePath, System.IO.File.GetAttributes(savePath) & ~System.IO.FileAttributes.ReadOnly);
            }

            xmlDoc.Save(savePath);
        }
    }
}
