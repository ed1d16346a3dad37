/*
 * Places a mob on the map. Write copies the transform, the group and the positions of the
 * TargetPositions marker objects into MobLocationData for XML. Read parses a node, loads the mob's
 * prefab as a child, restores pose and group, then spawns a black sphere marker for each stored
 * target position. The prefab is found through AllIndexArray's MobMainData table using the data's
 * NpcID and that entry's ModelId.
 */
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

namespace OBDATEC.Common
{
    public class MobLocationDataComponent : BaseMapSettingsData
    {
        private static readonly string _defaultPath = "ResourcesAB/Mob/";
        public MobLocationData Data = new MobLocationData();

        /// <summary>
        /// Marker objects whose world positions are saved as target positions; AddTargetPosition
        /// appends to this list.
        /// </summary>
        public List<GameObject> TargetPositions = new List<GameObject>();

        public int GroupID;

        public override XmlNode Write(XmlDocument xmlDoc)
        {
            this.Data.Position = this.transform.position;
            this.Data.FaceTo = this.transform.forward;
            this.Data.TargetPositions.Clear();

            this.Data.GroupID = this.GroupID;

            // Target positions are rebuilt from the marker list on each write, after clearing, so
            // removed markers drop out.
            for (int i = 0; i < this.TargetPositions.Count; i++)
            {
                this.Data.TargetPositions.Add(this.TargetPositions[i].transform.position);
            }

            return this.Data.Write(xmlDoc);
        }

        public override void Read(XmlNode node)
        {
            this.Data.Read(node);
            this.ApplyModel();

            this.GroupID = this.Data.GroupID;

            this.transform.position = this.Data.Position;
            this.transform.LookAt(this.Data.Position + this.Data.FaceTo);

            this.ApplyTargetPosition();
        }

        public void ApplyModel()
        {
            // Only the first child is removed before a new model is attached.
            if (this.transform.childCount > 0)
            {
                Transform child = this.transform.GetChild(0);
                child.parent = null;
                GameObject.DestroyImmediate(child.gameObject);
            }

            // The table is loaded on demand the first time any component needs it.
            if (AllIndexArray.Instance.Data == null)
            {
                AllIndexArray.Instance.Reload();
            }

            if (AllIndexArray.Instance.Data.ContainsKey(this.Data.NpcID))
            {
                MobMainData setData = AllIndexArray.Instance.Data[this.Data.NpcID];

                // For example, a ModelId of 123 gives Assets/ResourcesAB/Mob/123.prefab.
                string path = "Assets/" + _defaultPath + setData.ModelId.ToString() + ".prefab";

                GameObject originalObject = UnityEngine.Resources.LoadAssetAtPath(path, typeof(Object)) as GameObject;

                GameObject newObject = Object.Instantiate(originalObject) as GameObject;
                newObject.transform.parent = this.transform;
                newObject.transform.localPosition = Vector3.zero;

                // An unknown NpcID leaves the object without a new model and keeps its old name.
                this.gameObject.name = this.Data.NpcID.ToString();
            }
        }

        public void ApplyTargetPosition()
        {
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

            // Names are zero-padded to three digits, so index 7 gives Position007.
            point.name = string.Format("Position{0:000}", index);
            point.transform.position = position;
            point.transform.parent = this.transform;
            this.TargetPositions.Add(point);
        }
    }
}
