/*
 * Holds one mob spawn from a map settings file. Read fills the fields from a node's attributes and
 * its Position child elements, and Write builds the same shape back.
 */
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

namespace OBDATEC.Common
{
    /// <summary>
    /// A mob spawn: which mob, its group, where it stands and faces, and its patrol positions.
    /// </summary>
    public class MobLocationData : IMapSettingsData
    {
        public int NpcID = 0;
        public int GroupID = 0;
        public Vector3 Position = Vector3.zero;
        public Vector3 FaceTo = Vector3.zero;
        /// <summary>
        /// The patrol points, in the order of the Position child elements.
        /// </summary>
        public List<Vector3> TargetPositions = new List<Vector3>();

        public void Read(XmlNode node)
        {
            NpcID = MapSettingXml.GetInt(node, "NpcID");
            GroupID = MapSettingXml.GetInt(node, "GroupID");
            Position = MapSettingXml.GetVector(node, "");
            FaceTo = MapSettingXml.GetVector(node, "FaceTo");
            // Cleared first so that reading into a reused object replaces its points instead of
            // appending to them.
            TargetPositions.Clear();
            // Selects the child elements named Position. Each child holds its own X, Y and Z
            // attributes.
            foreach (XmlNode item in node.SelectNodes("Position"))
            {
                TargetPositions.Add(MapSettingXml.GetVector(item, ""));
            }
        }

        public XmlNode Write(XmlDocument xmlDoc)
        {
            XmlElement node = xmlDoc.CreateElement("MobLocationData");
            // The IDs are stored as float text and truncated back by GetInt, so they stay exact up
            // to 16777216.
            MapSettingXml.Set(node, "NpcID", NpcID);
            MapSettingXml.Set(node, "GroupID", GroupID);
            MapSettingXml.SetVector(node, "", Position);
            MapSettingXml.SetVector(node, "FaceTo", FaceTo);
            // Writes one Position child per patrol point, in list order, so Read restores the same
            // order.
            for (int i = 0; i < TargetPositions.Count; i++)
            {
                XmlElement item = xmlDoc.CreateElement("Position");
                MapSettingXml.SetVector(item, "", TargetPositions[i]);
                node.AppendChild(item);
            }
            return node;
        }
    }
}
