/*
 * Reads and writes the list of pool settings kept in a PoolConfig XML file, where each child of
 * the root element gives one pool's Name, Owner, DontDestroyOnLoad and MatchPoolScale as
 * attributes. Load reads the file through Resources.Load and fills _data. Save rebuilds the
 * document from _data with CreateNode and writes it under Application.dataPath/Resources, the
 * folder Resources.Load reads from, so a saved file is what the next Load sees.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Zenlebex.Framework.Logging;
using PathologicalGames;

namespace OBDATEC
{
    [System.Serializable]
    public class PoolConfig
    {
        public static string FileName = "PoolConfig";
        public static string Ext = ".xml";
        /// <summary>
        /// Path plus FileName plus Ext names the same asset that Resources.Load(FileName) finds
        /// without its extension.
        /// </summary>
        public static string Path = Application.dataPath + "/Resources/";

        [SerializeField]
        private List<PoolConfigData> _data;
        /// <summary>
        /// Creates an empty list on first read, so callers can add entries before any Load.
        /// </summary>
        public List<PoolConfigData> Data
        {
            get
            {
                if (_data == null)
                    _data = new List<PoolConfigData>();
                return _data;
            }
        }

        #region Functions
        public void Load()
        {
            // The list is replaced before the file is read, so a failed Load leaves Data empty
            // rather than keeping earlier entries.
            _data = new List<PoolConfigData>();

            Object xmlData = Resources.Load(FileName);
            if (xmlData != null)
            {
                TextAsset textAsset = xmlData as TextAsset;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(textAsset.text);

                XmlNode rootNode = xmlDoc.DocumentElement;

                foreach (XmlNode node in rootNode)
                {
                    PoolConfigData data = new PoolConfigData();
                    // Attributes are matched by exact name: unknown ones are ignored and missing
                    // ones leave the field at its default. bool.Parse accepts True or False in any
                    // letter case and throws on anything else.
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if (attr.Name == "Name")
                            data.Name = attr.Value;
                        else if (attr.Name == "Owner")
                            data.Owner = attr.Value;
                        else if (attr.Name == "DontDestroyOnLoad")
                            data.DontDestroyOnLoad = bool.Parse(attr.Value);
                        else if (attr.Name == "MatchPoolScale")
                            data.MatchPoolScale = bool.Parse(attr.Value);
                    }
                    _data.Add(data);
                }
            }
            else
            {
                CommonLogger.Error("[PoolConfig] Load failed");
            }
        }
        public void Save()
        {
            string fullPath = Path + FileName + Ext;

            XmlDocument xmlDoc = new XmlDocument();

            XmlNode rootNode = xmlDoc.CreateElement("PoolConfig");
            xmlDoc.AppendChild(rootNode);

            foreach (PoolConfigData data in _data)
            {
                rootNode.AppendChild(CreateNode(xmlDoc, data));
            }

            if (File.Exists(fullPath))
            {
                // Clears only the read-only flag and keeps the other attributes, so xmlDoc.Save
                // can overwrite a file marked read-only.
                File.SetAttributes(fullPath, File.GetAttributes(fullPath) & (~FileAttributes.ReadOnly));
            }

            xmlDoc.Save(fullPath);
        }

        /// <summary>
        /// Writes all four fields as attributes of one PoolData element; bool.ToString gives True
        /// or False, which the bool.Parse in Load reads back.
        /// </summary>
        private XmlNode CreateNode(XmlDocument xmlDoc, PoolConfigData data)
        {
            XmlNode node = xmlDoc.CreateElement("PoolData");

            XmlAttribute attr;

            attr = xmlDoc.CreateAttribute("Name");
            attr.Value = data.Name;
            node.Attributes.Append(attr);

            attr = xmlDoc.CreateAttribute("Owner");
            attr.Value = data.Owner;
            node.Attributes.Append(attr);

            attr = xmlDoc.CreateAttribute("DontDestroyOnLoad");
            attr.Value = data.DontDestroyOnLoad.ToString();
            node.Attributes.Append(attr);

            attr = xmlDoc.CreateAttribute("MatchPoolScale");
            attr.Value = data.MatchPoolScale.ToString();
            node.Attributes.Append(attr);

            return node;
        }
        #endregion
    }
}
