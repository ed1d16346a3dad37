/*
 * Points the player toward a mission destination NPC. A lazily created singleton hands a target
 * object to the player's azimuth guide, tags it with a map marker, starts automatic movement
 * toward it, and shows an exclamation icon on the NPC. SetTargetNPCID picks the target from table
 * data: the NPC's own position when the current scene is its map, otherwise a scene-center object
 * named "CT" plus the map id. RemoveTarget undoes the guide, the icon and the markers.
 */
using System;
using Zenlebex.Framework;
using OBDATEC;
using OBDATEC.Common;
using UnityEngine;

    /// <summary>
    /// 任務「特殊」目的地方位
    /// </summary>
    public class UIMissionAzimuth : MonoBehaviour
    {
        // --------------------------------------------------
        // Field
        private PlayerAzimuth _ownPlayerAzimuth = null;
        private GameObject _targetObj = null;
        private int _targetNpcID = 0;
        private bool _isExclamationIcon = false;

        /// <summary>
        /// Map id used for every NPC in the trial version, and as the fallback when the NPC map's
        /// own "CT" object is absent.
        /// </summary>
        private int _centerSceneID = 40000007;

        // --------------------------------------------------
        // Propery
        private static UIMissionAzimuth _instance = null;
        /// <summary>
        /// Creates a new GameObject holding the component on first access, and returns that same
        /// instance afterwards.
        /// </summary>
        public static UIMissionAzimuth Instance
        {
            get {
                if (_instance == null)
	            {
		            GameObject instanceObj = new GameObject("UIMissionAzimuth");
                    _instance = instanceObj.AddComponent<UIMissionAzimuth>();
	            }
                return _instance;
            }
        }
        public PlayerAzimuth OwnPlayerAzimuth
        {
            get {
                return _ownPlayerAzimuth;
            }
            // Reapplying the stored target lets the guide show a destination chosen before the
            // azimuth existed. Each SetTargetObj call adds another marker component, which
            // RemoveTarget handles by removing all of them.
            set {
                _ownPlayerAzimuth = value;
                if (_targetObj != null)
                {
                    SetTargetObj(_targetObj);
                }
            }
        }

        // --------------------------------------------------
        // Callback
        public void SetTargetSceneGroup()
        {
            // An EndNPC of 0 is treated as no destination NPC, so the target is left unchanged.
            if (BaseData<int, SceneMain>.Data.ContainsKey(AvatarHelper.Instance.SceneGroupID))
            {
                OBDATEC.Common.SceneMain sceneMain = BaseData<int, OBDATEC.Common.SceneMain>.Data[AvatarHelper.Instance.SceneGroupID];
                if (sceneMain.EndNPC != 0)
                {
                    SetTargetNPCID(sceneMain.EndNPC);
                }
            }
        }

        public void SetTargetNPCID(int npcID)
        {
            if (BaseData<int, NPCMapData>.Data.ContainsKey(npcID))
            {
                int npcMapID = BaseData<int, NPCMapData>.Data[npcID].MapID;
                // IsTrialVersion must parse as a bool, since bool.Parse throws on anything else.
                if (bool.Parse(ConfigManager.IsTrialVersion))
                {
                    npcMapID = _centerSceneID;
                }
                // The scene name is compared with the map id as text; for example, a scene named
                // "1234" matches map id 1234.
                if (SceneManager.Instance.CurrentSceneName.CompareTo(npcMapID.ToString()) == 0)
                {
                    if (BaseData<int, MobMainData>.Data.ContainsKey(npcID))
                    {
                        OBDATEC.Common.MobMainData mobMainData = BaseData<int, OBDATEC.Common.MobMainData>.Data[npcID];
                        NPCDeploy.NPC npcData = NPCDeploy.Instance.GetNPCById(mobMainData.ModelId.ToString());
                        // Null when no deploy data matches the model id, in which case nothing is
                        // targeted and no icon is shown.
                        GameObject targetNPCPos = CreateNPCTargetObj(npcData);
                        if (targetNPCPos != null)
                        {
                            SetTargetObj(targetNPCPos);
                            MainPlayerAutoMove.SetTarget(targetNPCPos.transform, 1.5f);
                            _targetNpcID = npcID;
                            UINPCIconHelper.SetExclamationIconActive((NpcType)_targetNpcID, MarkType.ExclamationIcon, true);
                            _isExclamationIcon = true;
                        }
                    }
                }
                else
                {
                    GameObject sceneCenterPos = GameObject.Find("CT" + npcMapID);
                    if (sceneCenterPos != null)
                    {
                        // The stop distance here is 0.05, against 1.5 for an NPC target.
                        MainPlayerAutoMove.SetTarget(sceneCenterPos.transform, 0.05f);
                        SetTargetObj(sceneCenterPos);
                    }
                    else
                    {
                        sceneCenterPos = GameObject.Find("CT" + _centerSceneID);
                        if (sceneCenterPos != null)
                        {
                            MainPlayerAutoMove.SetTarget(sceneCenterPos.transform, 0.05f);
                            SetTargetObj(sceneCenterPos);
                        }
                    }
                }
            }
            else
            {
                UnityEngine.Debug.LogError(string.Format("[UIMissionAzimuth.SetTargetNPCID] NPCID not in NPCMapData, npcID: {0}", npcID));
            }
        }

        /// <summary>
        /// targetObj must not be null. Marker type 25 is the value RemoveTarget searches for, so
        /// the two must change together.
        /// </summary>
        public void SetTargetObj(GameObject targetObj)
        {
            if (_ownPlayerAzimuth != null)
            {
                _ownPlayerAzimuth.SetTargetForGuide(targetObj);
            }
            _targetObj = targetObj;
            _targetObj.AddComponent<NJGMapItem>().type = 25;
        }

        public void RemoveTarget()
        {
            if (_ownPlayerAzimuth != null)
            {
                _ownPlayerAzimuth.RemoveTargetForGuide();
            }
            // 如果是 任務NPC 的驚嘆號, 清除 驚嘆號
            if (_isExclamationIcon)
            {
                // An id of 0 has no NPC icon to hide, so only the flag is cleared.
                if (_targetNpcID != 0)
                {
                    UINPCIconHelper.SetExclamationIconActive((NpcType)_targetNpcID, MarkType.ExclamationIcon, false);
                }
                _targetNpcID = 0;
                _isExclamationIcon = false;
            }
            // 刪除目標方位
            if (_targetObj != null)
            {
                // Destroys every type-25 marker, since repeated SetTargetObj calls on one object
                // add one each; the object itself is kept.
                NJGMapItem[] mapItemComponents = _targetObj.GetComponents<NJGMapItem>();
                for (int i = 0; i < mapItemComponents.Length; i++)
                {
                    if (mapItemComponents[i].type == 25)
                    {
                        UnityEngine.Object.Destroy(mapItemComponents[i]);
                    }
                }
            }
            _targetObj = null;
        }

	    /// <summary>
	    /// Builds an empty, zero-scale object at the NPC's deployed position and rotation to act as
	    /// the target. A null input gives null.
	    /// </summary>
	    private GameObject CreateNPCTargetObj(NPCDeploy.NPC npcData)
        {
            GameObject createdNPCTargetObj = null;
            if (npcData != null)
            {
                createdNPCTargetObj = new GameObject();
                createdNPCTargetObj.name = string.Format("{0} NPCPosition", npcData.ID);
                createdNPCTargetObj.transform.localPosition = npcData.Position;
                createdNPCTargetObj.transform.localEulerAngles = npcData.Rotation;
                createdNPCTargetObj.transform.localScale = Vector3.zero;
            }
            return createdNPCTargetObj;
        }
    }
