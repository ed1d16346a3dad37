/*
 * Holds the game's settings and fills them from config XML, either passed in as text or fetched
 * over HTTP. SetContentFromNode overlays the elements onto the current ConfigInfo, so defaults or
 * earlier values survive wherever an element is absent. LoadConfigFromHttp builds its URL from the
 * current AssetBundleUrl, so that value must already be set before the call. It blocks the caller
 * while it waits, then reuses SetContentFromNode. CreateNode builds one text element for writing a
 * field.
 */
using Common;
using UnityEngine;
using XmlNodeEx;
using System;
using System.Xml;

namespace OBDATEC
{
    /// <summary>
    /// The game's settings as the config file holds them (all text; the flags are "true"/"false").
    /// </summary>
    public class ConfigInfo
    {
        public string ServerIP = string.Empty;
        public string Port = string.Empty;
        public string AppName = string.Empty;
        /// <summary>
        /// These initial values are what remain when the XML has no element for the field.
        /// </summary>
        public ResourceModeType ResourceMode = ResourceModeType.Resource;
        public LanguageType LanguageMode = LanguageType.JP;
        public string VersionID = string.Empty;
        public string FixVersionID = string.Empty;
        public string IsAppleReview = "false";
        public string IsTrialVersion = "false";
        public string IsMarketVersion = "false";
        public string IsDebugVersion = "false";
        public string IsUseFello = "false";
        public string IsUseMetaps = "false";
        public string IsUseMGC = "false";
        public string IsUseGarnorexDebug = "false";
        public string AssetBundleUrl = string.Empty;
        public string NewsHomePageUrl = string.Empty;
        public string LoadFromHTTP = "false";
        public string SetupCommand = string.Empty;
        public string ConnectionType = string.Empty;
        public string NeedTutorial = "true";
    }

    /// <summary>
    /// The config file: Resources/Config.xml, a &lt;Config&gt; element with one child element per
    /// ConfigInfo field. Loaded and saved by ConfigDataExt.
    /// </summary>
    public class ConfigData
    {
        public const string FileName = "Config";
        public const string Ext = ".xml";

        public ConfigInfo ConfigInfo = new ConfigInfo();

        /// <summary>
        /// Reads the fields from the XML text; an element that is absent keeps its current value.
        /// </summary>
        public void SetContentFromNode(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // Malformed text makes LoadXml throw XmlException; nothing here catches it, so it also
            // escapes LoadConfigFromHttp.
            doc.LoadXml(xml);
            XmlNode root = doc.DocumentElement;
            ConfigInfo info = ConfigInfo;

            info.ServerIP = root.GetChildText("ServerIP", info.ServerIP);
            info.Port = root.GetChildText("Port", info.Port);
            info.AppName = root.GetChildText("AppName", info.AppName);
            // The default is the current value's name, so an absent element parses back to the
            // same value; a name not in the enum, or in a different case, makes Enum.Parse throw.
            info.ResourceMode = (ResourceModeType)Enum.Parse(typeof(ResourceModeType), root.GetChildText("ResourceMode", info.ResourceMode.ToString()));
            info.LanguageMode = (LanguageType)Enum.Parse(typeof(LanguageType), root.GetChildText("LanguageMode", info.LanguageMode.ToString()));
            info.VersionID = root.GetChildText("VersionID", info.VersionID);
            info.FixVersionID = root.GetChildText("FixVersionID", info.FixVersionID);
            info.IsAppleReview = root.GetChildText("IsAppleReview", info.IsAppleReview);
            info.IsTrialVersion = root.GetChildText("IsTrialVersion", info.IsTrialVersion);
            info.IsMarketVersion = root.GetChildText("IsMarketVersion", info.IsMarketVersion);
            info.IsDebugVersion = root.GetChildText("IsDebugVersion", info.IsDebugVersion);
            info.IsUseFello = root.GetChildText("IsUseFello", info.IsUseFello);
            info.IsUseMetaps = root.GetChildText("IsUseMetaps", info.IsUseMetaps);
            info.IsUseMGC = root.GetChildText("IsUseMGC", info.IsUseMGC);
            info.IsUseGarnorexDebug = root.GetChildText("IsUseGarnorexDebug", info.IsUseGarnorexDebug);
            info.AssetBundleUrl = root.GetChildText("AssetBundleUrl", info.AssetBundleUrl);
            info.NewsHomePageUrl = root.GetChildText("NewsHomePageUrl", info.NewsHomePageUrl);
            info.LoadFromHTTP = root.GetChildText("LoadFromHTTP", info.LoadFromHTTP);
            info.SetupCommand = root.GetChildText("SetupCommand", info.SetupCommand);
            info.ConnectionType = root.GetChildText("ConnectionType", info.ConnectionType);
            info.NeedTutorial = root.GetChildText("NeedTutorial", info.NeedTutorial);
        }

        /// <summary>
        /// Replaces the local values with the config published for this version at
        /// AssetBundleUrl + versionId + "/" + FileName + Ext; on failure the local values stay.
        /// </summary>
        public void LoadConfigFromHttp(string versionId)
        {
            // No separator is added before versionId. For example, AssetBundleUrl "base/" and
            // versionId "v2" give "base/v2/Config.xml", so the URL must end with its own '/'.
            string url = ConfigInfo.AssetBundleUrl + versionId + "/" + FileName + Ext;
            WWW www = new WWW(url);
            // The calling thread is blocked, checking every 10 ms, for at most about 10 seconds.
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (!www.isDone && DateTime.Now < deadline)
            {
                System.Threading.Thread.Sleep(10);
            }
            // On a timeout or a reported error, nothing is applied and every local value stays as
            // it was.
            if (!www.isDone || !string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("[ConfigData.LoadConfigFromHttp] " + url + " failed: " + (www.isDone ? www.error : "timeout"));
                return;
            }
            // Only elements present in the downloaded file replace local values; the others keep
            // what was loaded before.
            SetContentFromNode(www.text);
        }

        public XmlNode CreateNode(XmlDocument doc, string key, string value)
        {
            return doc.CreateTextElement(key, value);
        }
    }
}
