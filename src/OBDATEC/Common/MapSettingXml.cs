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
}
