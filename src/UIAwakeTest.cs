/*
 * Builds an awakening graph of vertex and edge prefabs for testing, from either the outside table
 * (AwakeGroupData) or the inside table (AwakeUpgradeData) of PlayerClass. Setting IsReload makes
 * the next Update reload the chosen table, destroy everything built before, and call SetAssetDict.
 * SetAssetDict picks the build step for the current type and runs it once all eleven icon prefabs
 * are loaded. The prefabs load asynchronously on first use into a static dictionary keyed by icon
 * type, so later reloads and other instances can build at once. Building places each vertex and
 * then its edges, registering each vertex by group plus ID so StartDemo can play one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Zenlebex.Framework;
using OBDATEC;
using OBDATEC.Common;

public class UIAwakeTest : MonoBehaviour
{
    public enum AttrType
    {
        OutSide,
        InSide
    };
    public AttrType CurrentType;
    public int PlayerClass;
    public string VertexID;
    public bool IsReload;

    public UIScrollView ScrollView;
	public Transform InfoParentTrans;
	public GameObject AwakeInfoWindow;

    /// <summary>
    /// Maps each prefab's asset name to the icon type number used by VertexType and EdgeType in the
    /// data. IconCallback looks up each loaded asset here by its name.
    /// </summary>
    private Dictionary<string, int> _curIconNameToTypeDict
        = new Dictionary<string, int>
    {
        { "IconSet_S", 1 },
        { "IconSet_M", 2 },
        { "IconSet_L", 3 },
        { "LineSet_Straight", 4 },
        { "LineSet_Arc_Up", 5 },
        { "LineSet_Arc_Down", 6 },
        { "LineSet_Arc_RightUp", 7 },
        { "LineSet_Arc_RightDown", 8 },
        { "LineSet_Arc_Inside_3", 9 },
        { "LineSet_Arc_Inside_6", 10},
        { "LineSet_Arc_Inside_9", 11}
    };

    /// <summary>
    /// Load order for the prefabs; its count is what both completion checks compare against.
    /// </summary>
    private List<string> _curPrefabNameList = new List<string>()
    {
        "IconSet_S", "IconSet_M", "IconSet_L", "LineSet_Straight", "LineSet_Arc_Up", "LineSet_Arc_Down", "LineSet_Arc_RightUp", "LineSet_Arc_RightDown", "LineSet_Arc_Inside_3", "LineSet_Arc_Inside_6", "LineSet_Arc_Inside_9"
    };

    private const string _curResourcesPath = "ResourcesAB/Awake/";
    /// <summary>
    /// These are static, so the load is started once per program run and the loaded prefabs are
    /// shared by every instance.
    /// </summary>
    private static bool _isinitAssetOnce = false;
    private static Dictionary<int, UnityEngine.Object> _curIconAssetDict = new Dictionary<int, UnityEngine.Object>();

    /// <summary>
    /// Counts callbacks per instance, so only the instance that started the load reaches the full
    /// count.
    /// </summary>
    private int _assetFinishedIndex;
    private Dictionary<string, UIAwakeVertex> _curVertexInsDict = new Dictionary<string, UIAwakeVertex>();
    private Dictionary<string, UIAwakeVertex> _curInsideVertexInsDict = new Dictionary<string, UIAwakeVertex>();
    /// <summary>
    /// Edges are keyed by their position, so two edges at the same spot share one instance.
    /// </summary>
    private Dictionary<Vector2, GameObject> _curEdgeInsDict = new Dictionary<Vector2, GameObject>();
    private Dictionary<Vector2, GameObject> _curInsideEdgeInsDict = new Dictionary<Vector2, GameObject>();
    private Action _assetLoadFinishedCallback = () => { };

    [ContextMenu("Execute")]
    public void StartDemo()
    {
        if (CurrentType == AttrType.OutSide)
        {
            // Throws if no vertex was registered under VertexID, which must be a group-plus-ID key
            // such as "25".
            _curVertexInsDict[VertexID.ToString()].StartDemo();
        }
        else
        {
            _curInsideVertexInsDict[VertexID.ToString()].StartDemo();
        }
    }
    
    public void SetAwakeResult()
    {
		if (CurrentType == AttrType.OutSide)
        {
			BaseData.ReloadAttribute("AwakeGroupData");
            AwakeInfoWindow.gameObject.SetActive(false);
        }
        else
        {
			BaseData.ReloadAttribute("AwakeUpgradeData");
            AwakeInfoWindow.gameObject.SetActive(true);
        }
		// Both parents are cleared whichever type is built, so switching types leaves no stale
		// graph.
		ClearGameObject(ScrollView.transform, _curEdgeInsDict, _curVertexInsDict);
		ClearGameObject(InfoParentTrans, _curInsideEdgeInsDict, _curInsideVertexInsDict);
		SetAssetDict(CurrentType);
    }

    private void Update()
    {
        if (IsReload)
        {
            IsReload = false;
            SetAwakeResult();
        }
    }
    
	private void Start()
	{
        // Loads the data tables once; nothing is built until IsReload is set.
        DataUtility.LoadAllAttributes();
	}

    private void CheckAwakeGroupContainKey()
    {
        if (!AwakeGroupData.Data.ContainsKey(PlayerClass))
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakeList.CheckAwakeGroupContainKey] AwakeGroupData not contain key [" + PlayerClass + "]");
            return;
        }
        var curClassAwakeData = AwakeGroupData.Data[PlayerClass];

        SetVertexAndEdge(ScrollView.transform, curClassAwakeData, curClassAwakeData.GenderAwakeList, _curEdgeInsDict, _curVertexInsDict);
    }

    private void SetAwakeInfoWindow()
    {
        var curClassData = AwakeUpgradeData.Data[PlayerClass];
        // VertexID must parse as an integer and name an outside vertex of the class.
        var curAwakeInsideDataList = curClassData.OutSideVertexKeyToInsideDataGroupDict[int.Parse(VertexID)].AwakeInsideDataList;
        SetVertexAndEdge(InfoParentTrans, curClassData, curAwakeInsideDataList, _curInsideEdgeInsDict, _curInsideVertexInsDict);
    }

    private void SetVertexAndEdge(Transform iconParentTrans, object curDataClass, List<AwakeData> awakeList, Dictionary<Vector2, GameObject> edgeInsDict, Dictionary<string, UIAwakeVertex> vertexInsDict)
    {
        // Each vertex is placed before its edges so the edges can register their fill sprites on
        // it.
        for (int i = 0; i < awakeList.Count; i++)
        {
            UIAwakeVertex awakeVertex;
            SetVertex(iconParentTrans, awakeList[i], out awakeVertex, vertexInsDict);
            SetVertexEdge(iconParentTrans, awakeList[i], awakeVertex, curDataClass, edgeInsDict);
        }
    }

    private void SetEdgePosition(int edgeIndex, AwakeData curAwakeData, AwakeData nextVertexData, out float edgePosX, out float edgePosY)
    {
        if (curAwakeData is AwakeInsideData)
        {
            // Inside data stores edge positions explicitly. Outside edges sit halfway between the
            // two vertices, so vertices at (0, 0) and (100, 40) give (50, 20).
            edgePosX = curAwakeData.EdgeDataList[edgeIndex].PosX;
            edgePosY = curAwakeData.EdgeDataList[edgeIndex].PosY;
        }
        else
        {
            edgePosX = (curAwakeData.VertexPositionX + nextVertexData.VertexPositionX) / 2f;
            edgePosY = (curAwakeData.VertexPositionY + nextVertexData.VertexPositionY) / 2f;
        }
    }

    private void ClearGameObject(Transform clearTrans, Dictionary<Vector2, GameObject> edgeInsDict, Dictionary<string, UIAwakeVertex> vertexInsDict)
    {
        for (int i = 0; i < clearTrans.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so the children stay in place and the
            // index loop visits each one.
            Destroy(clearTrans.GetChild(i).gameObject);
        }
        edgeInsDict.Clear();
        vertexInsDict.Clear();
    }

    private void SetVertex(Transform iconParent, AwakeData awakeData, out UIAwakeVertex awakeVertex, Dictionary<string, UIAwakeVertex> vertexInsDict)
    {
        var curVertex = InstantiateIcon(iconParent, awakeData.VertexType, _curIconAssetDict, awakeData.VertexPositionX, awakeData.VertexPositionY);
        awakeVertex = curVertex.GetComponent<UIAwakeVertex>();
        awakeVertex.Initialize(PlayerClass, awakeData);

        // The key is the group and ID joined as text, so group 2 and vertex 5 give "25". When a
        // key repeats, the first vertex is kept.
        string curVertexGroupPlusID = awakeData.VertexGroup.ToString() + awakeData.VertexID.ToString();
        if (!vertexInsDict.ContainsKey(curVertexGroupPlusID))
        {
            vertexInsDict.Add(curVertexGroupPlusID, awakeVertex);
        }
    }

    private void SetVertexEdge(Transform iconParent, AwakeData curAwakeData, UIAwakeVertex awakeVertex, object group, Dictionary<Vector2, GameObject> edgeInsDict)
    {
        for (int i = 0; i < curAwakeData.EdgeDataList.Count; i++)
        {
            // A next ID of 0 marks an unused edge slot.
            if (curAwakeData.EdgeDataList[i].NextVertexID == 0) { continue; }
            var curEdge = curAwakeData.EdgeDataList[i];
            var nextVertexData = GetNextVertexAwakeData(curAwakeData.VertexGroup, curEdge.NextVertexID, group);
            if (nextVertexData == null)
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakeList.SetVertexEdge] NextVertexData is null");
                // A missing target ends the loop, so the later edges of this vertex are not built.
                return;
            }

            float edgePosX;
            float edgePosY;
            SetEdgePosition(i, curAwakeData, nextVertexData, out edgePosX, out edgePosY);

            var edgeIns = GetEdgeInstance(iconParent, new Vector2(edgePosX, edgePosY), curEdge.EdgeType, edgeInsDict);
            if (edgeIns == null)
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakeList.SetVertexEdge] EdgeIns is null");
                return;
            }
            var edgeTrans = edgeIns.transform;
            if (curEdge.EdgeRotation != 0f)
            {
                // The z angle is set from EdgeRotation; a rotation of 0 keeps the prefab's own
                // rotation.
                edgeTrans.localRotation = Quaternion.Euler(new Vector3(edgeTrans.localRotation.x, edgeTrans.localRotation.y, curEdge.EdgeRotation));
            }
            // EdgeTime stretches the edge along x, so a scale of 1 with EdgeTime 2.5 becomes 2.5.
            edgeTrans.localScale = new Vector3(edgeTrans.localScale.x * curEdge.EdgeTime, edgeTrans.localScale.y, edgeTrans.localScale.z);
            // The name gets the source vertex's group and ID as a prefix, such as "25 " before the
            // clone name.
            edgeIns.name = curAwakeData.VertexGroup.ToString() + curAwakeData.VertexID.ToString() + " " + edgeIns.name;
            SetSpriteWidthAndCheckType(edgeIns.GetComponentsInChildren<UISprite>(true), nextVertexData, awakeVertex, i, curEdge.IsOpenFillInverse);
        }
    }

    private void SetSpriteWidthAndCheckType(UISprite[] edgeSpriteChilds, AwakeData nextVertexData, UIAwakeVertex awakeVertex, int edgeIndex, int isInvert)
    {
        for (int j = 0; j < edgeSpriteChilds.Length; j++)
        {
            // Only filled sprites are handed to the vertex, together with the edge index and the
            // inverse-fill flag.
            if (edgeSpriteChilds[j].type == UISprite.Type.Filled)
            {
                awakeVertex.AddNextVertexDataAndEdgeSprite(nextVertexData, edgeSpriteChilds[j], edgeIndex, isInvert);
            }
        }
    }

    private GameObject GetEdgeInstance(Transform iconParent, Vector2 edgePos, int edgeType, Dictionary<Vector2, GameObject> edgeInsDict)
    {
        if (!edgeInsDict.ContainsKey(edgePos))
        {
            edgeInsDict.Add(edgePos, InstantiateIcon(iconParent, edgeType, _curIconAssetDict, edgePos.x, edgePos.y));
        }
        return edgeInsDict[edgePos];
    }

    private AwakeData GetNextVertexAwakeData(int groupKey, int nextVertexID, object targetGroup)
    {
        if (targetGroup == null)
        {
            return null;
        }

        if (targetGroup is AwakeGroupData)
        {
            // Outside groups look up the next vertex by its ID alone. Inside groups use the source
            // group plus that ID as text, so group 2 and ID 7 give "27".
            return ((AwakeGroupData)targetGroup).VertexIDToAwakeDataDict[nextVertexID.ToString()];
        }
        else if (targetGroup is AwakeUpgradeData)
        {
            return ((AwakeUpgradeData)targetGroup).GroupPlusUIDToAwakeDataDict[groupKey.ToString() + nextVertexID.ToString()];
        }
        else { return null; }
    }

    private GameObject InstantiateIcon(Transform iconParent, int iconType, Dictionary<int, UnityEngine.Object> assetDict, float posX, float posY)
    {
        if (!assetDict.ContainsKey(iconType))
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakeList.Init] CurIconAssetDict not contain key [" + iconType + "]");
            return null;
        }
        // Returns null both when the icon type is not loaded and when the asset is not a
        // GameObject.
        var instantiateObject = Instantiate(assetDict[iconType]) as GameObject;
        if (instantiateObject == null)
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakeList.Init] Vertex is null");
            return null;
        }

        // The instance is placed under the parent at z 0 with unit scale.
        instantiateObject.transform.SetParent(iconParent);
        instantiateObject.transform.localPosition = new Vector3(posX, posY, 0f);
        instantiateObject.transform.localScale = new Vector3(1f, 1f, 1f);
        return instantiateObject;
    }

    private void SetAssetDict(AttrType type)
    {
        if (type == AttrType.OutSide)
        {
            _assetLoadFinishedCallback = CheckAwakeGroupContainKey;
        }
        else _assetLoadFinishedCallback = SetAwakeInfoWindow;


        // Once loading has started, the callback runs here only if every prefab is already in.
        // Otherwise, the last callback assigned above runs when IconCallback sees the final
        // prefab.
        if (_isinitAssetOnce)
        {
            if (_curIconAssetDict.Count == _curPrefabNameList.Count)
            {
                _assetLoadFinishedCallback();
            }
            return;
        }
        _isinitAssetOnce = true;

        for (int i = 0; i < _curPrefabNameList.Count; i++)
        {
            // Each prefab loads in its own coroutine, and completion order does not matter because
            // results are matched by name.
            StartCoroutine(UIPrefabManager.Instance.GetAssetObjectAsync(gameObject, IconCallback, _curResourcesPath + _curPrefabNameList[i], true));
        }
    }

    private void IconCallback(UnityEngine.Object downloadedObj, List<object> paraObj)
    {
        if (downloadedObj == null)
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakeList.IconCallback] DownloadedObj is null");
            return;
        }

        if (!_curIconNameToTypeDict.ContainsKey(downloadedObj.name))
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("[UIAwakeList.IconCallback] CurIconNameToTypeDict not contain key [" + downloadedObj.name + "]");
            return;
        }

        // The count goes up only after both checks pass, so a failed or unknown asset keeps it
        // short and the build never starts.
        _assetFinishedIndex++;
        // Add throws on a duplicate type, so each prefab name must appear only once.
        _curIconAssetDict.Add(_curIconNameToTypeDict[downloadedObj.name], downloadedObj);

        if (_curPrefabNameList.Count == _assetFinishedIndex)
        {
            _assetLoadFinishedCallback();
        }
    }
}
