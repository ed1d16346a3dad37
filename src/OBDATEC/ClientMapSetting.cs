/*
 * Reads per-map client settings from XML text assets under Resources and builds scene objects from
 * them. LoadMapSetting parses a map's file once into a ClientMapData holding prompt targets,
 * decorations and initial camera data. SetupMapSetting must come after it: it creates prompt
 * target objects at once and starts asynchronous prefab instantiation for the decorations. The
 * created objects go under two root GameObjects that are made on first use and shared by all maps.
 * Both kinds of object are lowered to the nav mesh height when a nav mesh point lies within 5
 * units.
 */
using System.Collections.Generic;
using System.Xml;
using Zenlebex.Framework;
using UnityEngine;

namespace OBDATEC
{
    public class ClientMapSetting : Singleton<ClientMapSetting>
    {
        /// <summary>
        /// Parsed settings for one map, with one list per recognised XML node type.
        /// </summary>
        public class ClientMapData
        {
            public List<OBDATEC.Common.PromptGoOrderSetting> PromptGoList = new List<OBDATEC.Common.PromptGoOrderSetting>();
            public List<OBDATEC.Common.DecorationSetting> DecorationList = new List<OBDATEC.Common.DecorationSetting>();

            public List<OBDATEC.Common.InitialCameraData> InitialCameraDatas = new List<OBDATEC.Common.InitialCameraData>();
        }
        private const string _mapSettingRootPath = "MapSettings/";
        private const string _decorationRootPath = "ResourcesAB/Decoration/";

        /// <summary>
        /// Keyed by map ID. An entry is added as soon as a file's XML has been parsed, and a map is
        /// never read twice.
        /// </summary>
        private Dictionary<int, ClientMapData> _data = new Dictionary<int, ClientMapData>();

        private GameObject _promptTargetRoot = null;
        private GameObject _decorationRoot = null;

        public Dictionary<int, ClientMapData> Data { get { return _data; } }

        public void LoadMapSetting(int mapID)
        {
            // The early return keeps Data.Add from throwing on a duplicate key.
            if (Data.ContainsKey(mapID))
            {
                return;
            }
            // For example, map 12 becomes "MapSettings_12", which is loaded from
            // "MapSettings/MapSettings_12". Resources.Load takes the path without an extension.
            string fileName = "MapSettings_" + mapID;
            LoadMapSetting(mapID, fileName);
        }

        public void SetupMapSetting(int mapID)
        {
            if (!Data.ContainsKey(mapID))
            {
                Debug.LogError("[ClientMapSetting.SetupMapSetting] Loaded MapSetting before Setup, mapID: " + mapID);
                return;
            }
            // Nothing records that a map has been set up, so each call creates a fresh set of
            // prompt targets and decorations.
            setupPromptGoOrder(mapID);
            setupDecoration(mapID);
        }

        private void LoadMapSetting(int mapID, string fileName)
        {
            // Resources.Load returns null when no asset exists at the path. That case goes to the
            // error log below.
            Object o = Resources.Load(_mapSettingRootPath + fileName);
            if (o != null)
            {
                TextAsset text = o as TextAsset;

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(text.text);
                XmlNode root = doc.DocumentElement;

                // The entry is added before the children are read. A node with an unknown name is
                // logged and skipped, and the remaining nodes are still read.
                Data.Add(mapID, new ClientMapData());

                foreach (XmlNode node in root.ChildNodes)
                {
                    string nodeName = node.Name;

                    switch (nodeName)
                    {
                        case "PromptGoOrderSetting":
                            OBDATEC.Common.PromptGoOrderSetting promptGoOrderSetting = new OBDATEC.Common.PromptGoOrderSetting();
                            promptGoOrderSetting.Read(node);
                            Data[mapID].PromptGoList.Add(promptGoOrderSetting);
                            break;
                        case "DecorationSetting":
                            OBDATEC.Common.DecorationSetting decorationSetting = new OBDATEC.Common.DecorationSetting();
                            decorationSetting.Read(node);
                            Data[mapID].DecorationList.Add(decorationSetting);
                            break;
                        case "InitialCameraSetting":
                            OBDATEC.Common.InitialCameraData initialCameraData = new OBDATEC.Common.InitialCameraData();
                            initialCameraData.Read(node);
                            Data[mapID].InitialCameraDatas.Add(initialCameraData);
                            break;
                        default:
                            Debug.LogError(
                                "[ClientMapSetting.LoadMapSetting] invalid nodeName = " + nodeName
                                + ", mapID: " + mapID
                                + ", fileName: " + fileName, gameObject);
                            break;
                    }
                }
            }
            else
            {
                Debug.LogError(
                    "[ClientMapSetting.LoadMapSetting] Load failed, mapID: " + mapID
                    + ", filePath: " + "MapSettings/" + fileName, gameObject);
            }
        }

        private void setupPromptGoOrder(int mapID)
        {
            if (!Data.ContainsKey(mapID))
            {
                return;
            }
            if (_promptTargetRoot == null)
            {
                _promptTargetRoot = new GameObject("PromptTargetRoot");
            }

            for (int i = 0; i < Data[mapID].PromptGoList.Count; ++i)
            {
                OBDATEC.Common.PromptGoOrderSetting data = Data[mapID].PromptGoList[i];
                // The OrderID becomes part of the object name, for example "PromptTarget3".
                GameObject target = new GameObject("PromptTarget" + data.OrderID);
                target.transform.parent = _promptTargetRoot.transform;
                // The configured position is set before landing, so the nav mesh search starts
                // from it.
                target.transform.position = data.Position;
                _landingGameObject(target);

                PromptTarget p = target.AddComponent<PromptTarget>();
                p.TargetOrderID = data.OrderID;
                p.Radin = data.Radin;
                p.SetupPromptTarget();
            }
        }

        private void setupDecoration(int mapID)
        {
            if (!Data.ContainsKey(mapID))
            {
                return;
            }
            if (_decorationRoot == null)
            {
                _decorationRoot = new GameObject("DecorationRoot");
            }
            string modelPath = string.Empty;
            for (int i = 0; i < Data[mapID].DecorationList.Count; ++i)
            {
                OBDATEC.Common.DecorationSetting data = Data[mapID].DecorationList[i];
                // The path is the decoration root followed by the ModelID, with no extension
                // added.
                modelPath = _decorationRootPath + data.ModelID;
                // decorationCallback reads these values by index in this exact order: position,
                // facing, then X, Y and Z scale. If one side changes, the other must change to
                // match.
                List<object> arguments = new List<object>();
                arguments.Add(data.Position);
                arguments.Add(data.FaceTo);
                arguments.Add(data.ModelScaleX);
                arguments.Add(data.ModelScaleY);
                arguments.Add(data.ModelScaleZ);
                // Instantiation is asynchronous, so decorations are placed in decorationCallback
                // after SetupMapSetting has returned.
                StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(
                    gameObject,
                    decorationCallback,
                    arguments,
                    modelPath,
                    string.Empty));
            }
        }

        private void decorationCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            // If the prefab could not be instantiated, nothing is placed.
            if (downloadedGameObject != null)
            {
                Vector3 position = (Vector3)paraObj[0];
                Vector3 faceTo = (Vector3)paraObj[1];
                // Unboxing requires the exact stored type. Each scale must have been boxed as a
                // float, or this cast throws InvalidCastException.
                float modelScaleX = (float)paraObj[2];
                float modelScaleY = (float)paraObj[3];
                float modelScaleZ = (float)paraObj[4];
                downloadedGameObject.transform.parent = _decorationRoot.transform;
                downloadedGameObject.transform.position = position;
                // LookAt turns the object's forward axis along faceTo. For example, a faceTo of
                // (0,0,1) faces +Z.
                downloadedGameObject.transform.LookAt(position + faceTo);

                // The scale is set after parenting, so it is relative to DecorationRoot.
                downloadedGameObject.transform.localScale = new Vector3(modelScaleX, modelScaleY, modelScaleZ);

                _landingGameObject(downloadedGameObject);
            }
        }

        private void _landingGameObject(GameObject obj)
        {
            NavMeshHit hit;
            hit = new NavMeshHit();
            // SamplePosition looks for the nearest nav mesh point within 5 units in all areas.
            // Only its height is taken: for example, (10,3,4) with a hit at y 0.5 becomes
            // (10,0.5,4). If there is no hit, the position is left as it is.
            if (NavMesh.SamplePosition(obj.transform.position, out hit, 5.0f, NavMesh.AllAreas))
            {
                Vector3 newPos = obj.transform.position;
                newPos.y = hit.position.y;
                obj.transform.position = newPos;
            }
        }
    }
}
