/*
 * Map marker component that copies its transform position, forward direction and PositionRadin
 * into InteractiveOrderSetting for XML writing. On Read it applies the parsed values back to the
 * transform.
 */
namespace OBDATEC.Common
{
    using System.Xml;
    using UnityEngine;

    public class InteractiveOrderSettingController : BaseMapSettingsData
    {
        public float PositionRadin = 1f;

        public InteractiveOrderSetting Data = new InteractiveOrderSetting();

        public static int ID = 80000000;

        public override XmlNode Write(XmlDocument xmlDoc)
        {
            this.Data.Position = this.transform.position;
            this.Data.FaceTo = this.transform.forward;
            this.Data.Radin = this.PositionRadin;

            return this.Data.Write(xmlDoc);
        }

        public override void Read(XmlNode node)
        {
            this.Data.Read(node);
            this.ApplyModel();

            this.PositionRadin = this.Data.Radin;
            this.transform.position = this.Data.Position;
            // Facing is restored by looking at a point one FaceTo step ahead of the saved
            // position.
            this.transform.LookAt(this.Data.Position + this.Data.FaceTo);
        }

        public void ApplyModel()
        {
        }

        private void Start()
        {
        }
    }
}
