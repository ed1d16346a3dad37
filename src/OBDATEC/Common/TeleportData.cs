using System.Xml;

using UnityEngine;

namespace OBDATEC.Common
{
    /// <summary>
    /// A teleport point: where it stands, where it faces, and what kind it is.
    /// </summary>
    public class TeleportData : IMapSettingsData
    {
        /// <summary>
        /// Seal (0) loads no door model; a touch point (3) is the one recoloured by TeleportController.
        /// </summary>
        public enum TeleportType
        {
            Seal = 0,
            Teleport_NextScene = 1,
            Touch_Point = 3,
        }

        public Vector3 Position = Vector3.zero;
        public Vector3 FaceTo = Vector3.zero;
        public TeleportType Type = TeleportType.Seal;

        public void Read(XmlNode node)
        {
            Position = MapSettingXml.GetVector(node, "");
            FaceTo = MapSettingXml.GetVector(node, "FaceTo");
            Type = (TeleportType)MapSettingXml.GetInt(node, "Type");
        }

        public XmlNode Write(XmlDocument xmlDoc)
        {
            XmlElement node = xmlDoc.CreateElement("TeleportData");
            MapSettingXml.SetVector(node, "", Position);
            MapSettingXml.SetVector(node, "FaceTo", FaceTo);
            MapSettingXml.Set(node, "Type", (int)Type);
            return node;
        }
    }
}
