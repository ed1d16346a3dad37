/*
 * Reads and writes one map decoration as an XML node through MapSettingXml. Read and Write use the
 * same keys ("ModelID", "", "FaceTo" and "ModelScale"), so a key must change in both to stay
 * paired.
 */
using System.Xml;

using UnityEngine;

namespace OBDATEC.Common
{
    /// <summary>
    /// A decoration model placed in the map, with its facing and scale.
    /// </summary>
    public class DecorationSetting : IMapSettingsData
    {
        public int ModelID = 0;
        public Vector3 Position = Vector3.zero;
        public Vector3 FaceTo = Vector3.zero;
        public float ModelScaleX = 1f;
        public float ModelScaleY = 1f;
        public float ModelScaleZ = 1f;

        public void Read(XmlNode node)
        {
            ModelID = MapSettingXml.GetInt(node, "ModelID");
            // Position uses the empty key in both Read and Write.
            Position = MapSettingXml.GetVector(node, "");
            FaceTo = MapSettingXml.GetVector(node, "FaceTo");
            // The scale is read as one vector and split into per-axis fields, and Write joins them
            // back into one vector.
            Vector3 scale = MapSettingXml.GetVector(node, "ModelScale");
            ModelScaleX = scale.x;
            ModelScaleY = scale.y;
            ModelScaleZ = scale.z;
        }

        public XmlNode Write(XmlDocument xmlDoc)
        {
            XmlElement node = xmlDoc.CreateElement("DecorationSetting");
            MapSettingXml.Set(node, "ModelID", ModelID);
            MapSettingXml.SetVector(node, "", Position);
            MapSettingXml.SetVector(node, "FaceTo", FaceTo);
            MapSettingXml.SetVector(node, "ModelScale", new Vector3(ModelScaleX, ModelScaleY, ModelScaleZ));
            return node;
        }
    }
}
