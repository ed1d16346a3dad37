using System.Xml;

using UnityEngine;

namespace OBDATEC.Common
{
    /// <summary>
    /// A prompt-go target: the order it is shown in, where it is, and how near counts as reached.
    /// </summary>
    public class PromptGoOrderSetting : IMapSettingsData
    {
        public int OrderID = 0;
        public Vector3 Position = Vector3.zero;
        public float Radin = 0f;

        public void Read(XmlNode node)
        {
            OrderID = MapSettingXml.GetInt(node, "OrderID");
            Position = MapSettingXml.GetVector(node, "");
            Radin = MapSettingXml.GetFloat(node, "Radin");
        }

        public XmlNode Write(XmlDocument xmlDoc)
        {
            XmlElement node = xmlDoc.CreateElement("PromptGoOrderSetting");
            MapSettingXml.Set(node, "OrderID", OrderID);
            MapSettingXml.SetVector(node, "", Position);
            MapSettingXml.Set(node, "Radin", Radin);
            return node;
        }
    }
}
