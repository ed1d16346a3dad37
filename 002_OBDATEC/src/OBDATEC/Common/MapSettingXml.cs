using System.Globalization;
using System.Xml;

using UnityEngine;

namespace OBDATEC.Common
{
    /// <summary>
    /// Reads and writes the attributes the map setting entries share; numbers use the invariant
    /// culture, so a file reads back the same on every machine. A missing attribute reads as 0.
    /// </summary>
    public static class MapSettingXml
    {
        public static float GetFloat(XmlNode node, string name)
        {
            XmlAttribute attr = node.Attributes[name];
            float value = 0f;
            if (attr != null)
            {
                float.TryParse(attr.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            }
            return value;
        }

        public static int GetInt(XmlNode node, string name)
        {
            return (int)GetFloat(node, name);
        }

        public static Vector3 GetVector(XmlNode node, string prefix)
        {
            return new Vector3(GetFloat(node, prefix + "X"), GetFloat(node, prefix + "Y"), GetFloat(node, prefix + "Z"));
        }

        public static void Set(XmlElement node, string name, float value)
        {
            node.SetAttribute(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetVector(XmlElement node, string prefix, Vector3 value)
        {
            Set(node, prefix + "X", value.x);
            Set(node, prefix + "Y", value.y);
            Set(node, prefix + "Z", value.z);
        }
    }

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
            Position = MapSettingXml.GetVector(node, "");
            FaceTo = MapSettingXml.GetVector(node, "FaceTo");
            Radin = MapSettingXml.GetFloat(node, "Radin");
        }

        public XmlNode Write(XmlDocument xmlDoc)
        {
            XmlElement node = xmlDoc.CreateElement("InteractiveOrderSetting");
            MapSettingXml.SetVector(node, "", Position);
            MapSettingXml.SetVector(node, "FaceTo", FaceTo);
            MapSettingXml.Set(node, "Radin", Radin);
            return node;
        }
    }

    /// <summary>
    /// A mob spawn: which mob, its group, where it stands and faces, and its patrol positions.
    /// </summary>
    public class MobLocationData : IMapSettingsData
    {
        public int NpcID = 0;
        public int GroupID = 0;
        public Vector3 Position = Vector3.zero;
        public Vector3 FaceTo = Vector3.zero;
        public System.Collections.Generic.List<Vector3> TargetPositions = new System.Collections.Generic.List<Vector3>();

        public void Read(XmlNode node)
        {
            NpcID = MapSettingXml.GetInt(node, "NpcID");
            GroupID = MapSettingXml.GetInt(node, "GroupID");
            Position = MapSettingXml.GetVector(node, "");
            FaceTo = MapSettingXml.GetVector(node, "FaceTo");
            TargetPositions.Clear();
            foreach (XmlNode item in node.SelectNodes("Position"))
            {
                TargetPositions.Add(MapSettingXml.GetVector(item, ""));
            }
        }

        public XmlNode Write(XmlDocument xmlDoc)
        {
            XmlElement node = xmlDoc.CreateElement("MobLocationData");
            MapSettingXml.Set(node, "NpcID", NpcID);
            MapSettingXml.Set(node, "GroupID", GroupID);
            MapSettingXml.SetVector(node, "", Position);
            MapSettingXml.SetVector(node, "FaceTo", FaceTo);
            for (int i = 0; i < TargetPositions.Count; i++)
            {
                XmlElement item = xmlDoc.CreateElement("Position");
                MapSettingXml.SetVector(item, "", TargetPositions[i]);
                node.AppendChild(item);
            }
            return node;
        }
    }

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
            Position = MapSettingXml.GetVector(node, "");
            FaceTo = MapSettingXml.GetVector(node, "FaceTo");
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

    /// <summary>
    /// Where the camera starts in a map, as distance, elevation and azimuth around the player.
    /// </summary>
    public class InitialCameraData : IMapSettingsData
    {
        public float Distance = 0f;
        public float Theta = 0f;
        public float Rotation = 0f;

        public void Read(XmlNode node)
        {
            Distance = MapSettingXml.GetFloat(node, "Distance");
            Theta = MapSettingXml.GetFloat(node, "Theta");
            Rotation = MapSettingXml.GetFloat(node, "Rotation");
        }

        public XmlNode Write(XmlDocument xmlDoc)
        {
            XmlElement node = xmlDoc.CreateElement("InitialCameraSetting");
            MapSettingXml.Set(node, "Distance", Distance);
            MapSettingXml.Set(node, "Theta", Theta);
            MapSettingXml.Set(node, "Rotation", Rotation);
            return node;
        }
    }
}
