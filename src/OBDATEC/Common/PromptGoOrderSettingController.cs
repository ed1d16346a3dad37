/*
 * Marker that saves only its world position and PositionRadin into PromptGoOrderSetting, with no
 * facing, and restores both on Read. It derives from BaseClientMapSettingsData rather than
 * BaseMapSettingsData, unlike the other markers.
 */
namespace OBDATEC.Common
{
    using System.Xml;

    using UnityEngine;

    public class PromptGoOrderSettingController : BaseClientMapSettingsData
    {
        public static int ID = 70000000;

        public float PositionRadin = 1f;

        public PromptGoOrderSetting Data = new PromptGoOrderSetting();

        private void Start()
        {
        }

        public override XmlNode Write(XmlDocument xmlDoc)
        {
            this.Data.Position = this.transform.position;
            this.Data.Radin = this.PositionRadin;

            return this.Data.Write(xmlDoc);
        }

        public override void Read(XmlNode node)
        {
            this.Data.Read(node);
            this.ApplyModel();

            this.PositionRadin = this.Data.Radin;
            // Rotation is left unchanged because no facing is stored.
            this.transform.position = this.Data.Position;
        }

        public void ApplyModel()
        {
        }
    }
}
