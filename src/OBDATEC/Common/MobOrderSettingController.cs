/*
 * Order marker for mob groups that follows MobLocationDataComponent but loads no model. Write
 * stores the transform, PositionRadin, GroupID and marker positions into MobOrderSetting for XML.
 * Read restores them and spawns one sphere marker per stored target position.
 */
namespace OBDATEC.Common
{
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;

    public class MobOrderSettingController : BaseMapSettingsData
    {
        public static int ID = 90000000;

        public int GroupID;

        /// <summary>
        /// Defaults to 0 here, while the interactive and prompt markers default to 1.
        /// </summary>
        public float PositionRadin = 0f;

        public MobOrderSetting Data = new MobOrderSetting();

        public List<GameObject> TargetPositions = new List<GameObject>();

        private void Start()
        {
        }

        public override XmlNode Write(XmlDocument xmlDoc)
        {
            this.Data.Position = this.transform.position;
            this.Data.FaceTo = this.transform.forward;
            // Cleared first so each write lists exactly the current markers, in list order.
            this.Data.TargetPositions.Clear();
            this.Data.Radin = this.PositionRadin;

            this.Data.GroupID = this.GroupID;

            for (int i = 0; i < this.TargetPositions.Count; i++)
            {
                this.Data.TargetPositions.Add(this.TargetPositions[i].transform.position);
            }

            return this.Data.Write(xmlDoc);
        }

        public override void Read(XmlNode node)
        {
            this.Data.Read(node);
            // ApplyModel has an empty body, so Read only restores pose, radius, group and markers.
            this.ApplyModel();

            this.PositionRadin = this.Data.Radin;
            this.GroupID = this.Data.GroupID;

            this.transform.position = this.Data.Position;
            this.transform.LookAt(this.Data.Position + this.Data.FaceTo);

            this.ApplyTargetPosition();
        }

        public void ApplyModel()
        {
        }

        public void ApplyTargetPosition()
        {
            // Markers are appended to TargetPositions, so the next Write saves them again.
            for (int i = 0; i < this.Data.TargetPositions.Count; i++)
            {
                this.AddTargetPosition(i, this.Data.TargetPositions[i]);
            }
        }

        public void AddTargetPosition(int index, Vector3 position)
        {
            GameObject point = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            MeshRenderer mr = point.GetComponent<MeshRenderer>();
            if (mr != null)
            {
                mr.useLightProbes = true;
                mr.material.color = Color.black;
            }

            // For index 12 the marker is named Position012.
            point.name = string.Format("Position{0:000}", index);
            point.transform.position = position;
            point.transform.parent = this.transform;
            this.TargetPositions.Add(point);
        }
    }
}
