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

    /// <summary>
    /// A map marker whose settings only the client reads (the MapSettings_* files of ClientMapSetting).
    /// </summary>
    public abstract class BaseClientMapSettingsData : BaseMapSettingsData
    {
    }
}
