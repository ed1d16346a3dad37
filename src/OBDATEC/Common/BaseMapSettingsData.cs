using System.Xml;

using UnityEngine;

namespace OBDATEC.Common
{
    /// <summary>
    /// A marker placed in a map whose settings are saved to and restored from the map's XML.
    /// </summary>
    public abstract class BaseMapSettingsData : MonoBehaviour
    {
        public abstract XmlNode Write(XmlDocument xmlDoc);

        public abstract void Read(XmlNode node);
    }
}
