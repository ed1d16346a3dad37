/*
 * Holds one mob order placement for a map and converts it to and from an XML element. Read and
 * Write use the same element and attribute names, so Write's output can be read back.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace OBDATEC.Common
{
    [System.Serializable]
    public class MobOrderSetting : IMapSettingsData
    {
        public int MobOrderID = -1;
        public Vector3 Position = Vector3.zero;
        public Vector3 FaceTo = Vector3.zero;
        public float Radin = 0f;
        public int GroupID = 0;
        public List<Vector3> TargetPositions = new List<Vector3>();
        public bool IsInteractive = false;

        public void Read(XmlNode node)
        {
            // Position is reset so that its Y stays 0. Only X and Z are stored for positions,
            // facing and targets, and FaceTo's Y keeps whatever value it had.
            Position = Vector3.zero;
            MobOrderID = 0;

            // Every attribute must exist, because a missing one makes the indexer return null and
            // .Value throws. A value that fails to parse sets the field to 0 or false.
            int.TryParse(node.Attributes["ID"].Value, out MobOrderID);
            float.TryParse(node.Attributes["Radin"].Value, out Radin);
            int.TryParse(node.Attributes["GroupID"].Value, out GroupID);
            float.TryParse(node.Attributes["X"].Value, out Position.x);
            float.TryParse(node.Attributes["Z"].Value, out Position.z);
            float.TryParse(node.Attributes["FaceToX"].Value, out FaceTo.x);
            float.TryParse(node.Attributes["FaceToZ"].Value, out FaceTo.z);
            bool.TryParse(node.Attributes["IsInteractive"].Value, out IsInteractive);

            TargetPositions.Clear();
            var targetpositionsNodeList = node.SelectNodes("TargetPositions");
            // Targets are read only when exactly one TargetPositions child exists; otherwise the
            // list stays empty after the Clear above.
            if (targetpositionsNodeList != null && targetpositionsNodeList.Count == 1)
            {
                var targetpositionNodeList = targetpositionsNodeList[0].SelectNodes("Position");
                if (targetpositionNodeList != null)
                {
                    for (int i = 0; i < targetpositionNodeList.Count; i++)
                    {
                        XmlNode itemNode = targetpositionNodeList[i];
                        Vector3 newTargetPosition = Vector3.zero;
                        float.TryParse(itemNode.Attributes["X"].Value, out newTargetPosition.x);
                        float.TryParse(itemNode.Attributes["Z"].Value, out newTargetPosition.z);
                        TargetPositions.Add(newTargetPosition);
                    }
                }
            }
        }

        public XmlNode Write(XmlDocument xmlDoc)
        {
            var newNode = xmlDoc.CreateElement("MobOrderSetting");
            newNode.SetAttribute("ID", MobOrderID.ToString());
            // Numbers are formatted with the current culture, which matches the parsing in Read
            // when both run under the same culture.
            newNode.SetAttribute("Radin", Radin.ToString());
            newNode.SetAttribute("GroupID", GroupID.ToString());
            newNode.SetAttribute("X", Position.x.ToString());
            newNode.SetAttribute("Z", Position.z.ToString());
            newNode.SetAttribute("FaceToX", FaceTo.x.ToString());
            newNode.SetAttribute("FaceToZ", FaceTo.z.ToString());
            newNode.SetAttribute("IsInteractive", IsInteractive.ToString());

            // An empty target list writes no TargetPositions element, and Read then leaves the
            // list empty.
            if (TargetPositions.Count > 0)
            {
                var targetpositionsNode = xmlDoc.CreateElement("TargetPositions");
                for (int i = 0; i < TargetPositions.Count; i++)
                {
                    var itemNode = xmlDoc.CreateElement("Position");
                    itemNode.SetAttribute("X", TargetPositions[i].x.ToString());
                    itemNode.SetAttribute("Z", TargetPositions[i].z.ToString());

                    targetpositionsNode.AppendChild(itemNode);
                }
                newNode.AppendChild(targetpositionsNode);
            }
            return newNode;
        }

    }
}
