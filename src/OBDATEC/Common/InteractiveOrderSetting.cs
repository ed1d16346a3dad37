/*
 * Stores one interactive order zone from a map settings file and writes it back in the same
 * attribute layout. Read and Write use the same attribute names, so a node written here reads back
 * into the same values.
 */
using System.Xml;

using UnityEngine;

namespace OBDATEC.Common
{
    /// <summary>
    /// An interactive order zone: position, facing and radius.
    /// </summary>
    public class InteractiveOrderSetting : IMapSettingsData
    {
        public Vector3 Position = Vector3.zero;
        public Vector3 FaceTo = Vector3.zero;
        public float Radin = 0f;

        public void Read(XmlNode node)
        {
            // The empty prefix makes the position the node's plain X, Y and Z attributes; the
            // facing uses FaceToX, FaceToY and FaceToZ.
            Position = MapSettingXml.GetVector(node, "");
            FaceTo = MapSettingXml.GetVector(node, "FaceTo");
            Radin = MapSettingXml.GetFloat(node, "Radin");
        }

        public XmlNode Write(XmlDocument xmlDoc)
        {
            XmlElement node = xmlDoc.CreateElement("InteractiveOrderSetting");
            // Writes the same bare X, Y, Z attributes that Read takes as the position.
            MapSettingXml.SetVector(node, "", Position);
            MapSettingXml.SetVector(node, "FaceTo", FaceTo);
            MapSettingXml.Set(node, "Radin", Radin);
            return node;
        }
    }
}
