/*
 * Saves and restores a teleport point's position and facing through a private TeleportData that is
 * never exposed, so only the transform carries state between Write and Read.
 */
namespace OBDATEC.Common
{
    using System.Xml;

    using UnityEngine;

    public class TeleportDataComponent : BaseMapSettingsData
    {
        public static int ID = 10000000;

        private TeleportData _data = new TeleportData();

        public override XmlNode Write(XmlDocument xmlDoc)
        {
            this._data.Position = this.transform.position;
            this._data.FaceTo = this.transform.forward;

            return this._data.Write(xmlDoc);
        }

        public override void Read(XmlNode node)
        {
            this._data.Read(node);

            this.transform.position = this._data.Position;
            // Facing is restored by looking toward the position plus FaceTo.
            this.transform.LookAt(this._data.Position + this._data.FaceTo);
        }
    }
}
