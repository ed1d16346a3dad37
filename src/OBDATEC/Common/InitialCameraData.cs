using System.Xml;

namespace OBDATEC.Common
{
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
