/*
 * Routes avatar equipment changes to per-slot handlers and gives them a shared helper that loads
 * equipment prefabs one after another. The controller keeps one parameter object and fills it on
 * each call. It then initialises the handler chosen by the item's EquipPos and runs that handler's
 * EquipOn or EquipOff as a coroutine on the caller's MonoBehaviour. The base handler keeps its
 * working state in static fields, so all handler instances share one queue, one result list and
 * one active request, and each Init overwrites that state. A load ends by writing objects into
 * SkinData, firing the caller's callback and releasing the shared state.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using System;
using System.Collections.Generic;

namespace OBDATEC
{
    /// <summary>
    /// Per-request state passed to a slot handler; SkinData and InitialData hold the caller's
    /// arrays by reference, so writes into SkinData reach the caller.
    /// </summary>
    public class AvatarPosDataInitParam
    {
        public bool IsUpdateMainModel;
        public AvatarData Data;
        public Action<GameObject> OnSwitchDataFinishedCallback;
        public Action<List<GameObject>> LoadingFinishedCallback;
        public List<object> ResourcesList;
        public MonoBehaviour Mono;
        public PlayerInfo Info;
        public GameObject Model;
        public GameObject[] SkinData;
        public GameObject[] InitialData;
    }

    public abstract class AvatarPosBase
    {
        protected const float _waitPropertyTime = 0.15f;
        protected const string _resourceBasePath = "ResourcesAB/Equipment/";
        protected const string _miscAvatarBasePath = "ResourcesAB/MiscEquipment/";

        /// <summary>
        /// Static, so shared by every subclass instance; ReleaseResources nulls the lists and the
        /// lazy checks in Init recreate them for the next request.
        /// </summary>
        protected static AvatarPosDataInitParam _dataInitParam;
        protected static List<GameObject> _loadGameObjectList;
        protected static List<object> _resourcesList;
        protected static MonoBehaviour _cacheMonoInstance;

        public abstract System.Collections.IEnumerator EquipOn(AvatarPosDataInitParam initParam);

        public abstract System.Collections.IEnumerator EquipOff(AvatarPosDataInitParam initParam);

        /// <summary>
        /// Must run before StartLoad: it points the request's ResourcesList at the shared static
        /// list, so the queue is filled through initParam, and it drops any leftover
        /// LoadingFinishedCallback.
        /// </summary>
        public void Init(AvatarPosDataInitParam initParam, MonoBehaviour mono)
        {
            if (_resourcesList == null)
            {
                _resourcesList = new List<object>();
            }

            if (_loadGameObjectList == null)
                _loadGameObjectList = new List<GameObject>();

            _cacheMonoInstance = mono;
            _dataInitParam = initParam;
            initParam.LoadingFinishedCallback = null;
            initParam.ResourcesList = _resourcesList;
        }

        /// <summary>
        /// Upper and lower body parts load from the Equipment folder; every other position uses
        /// MiscEquipment.
        /// </summary>
        protected string GetPrefabPath(int equipPos)
        {
            return equipPos == (int)AvatarPosType.BodyUpper || equipPos == (int)AvatarPosType.BodyLower ? _resourceBasePath : _miscAvatarBasePath;
        }

        protected void StartLoad(AvatarPosDataInitParam initParam)
        {
            initParam.LoadingFinishedCallback = null;
            // Each loaded object's name is parsed as a prefab ID and mapped to its equipment
            // position, which picks the SkinData slot it replaces; a non-integer name makes
            // int.Parse throw.
            initParam.LoadingFinishedCallback = (list) =>
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    int equipPos = AvatarGroupData.PrefabIDToEquipPosDict[int.Parse(list[i].name)];
                    initParam.SkinData[equipPos] = list[i];
                }

                OnSwitchDataFinished(initParam);
            };

            // With an empty queue no download starts, so the callback set above is not invoked on
            // this path.
            if (initParam.ResourcesList.Count == 0)
                return;

            if (!(initParam.ResourcesList[0] is AvatarData))
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[AvatarPosBase.StartLoad] ResourcesList index [0] is invalid item");
                return;
            }

            StartDownloadAssetBundle(initParam.ResourcesList[0] as AvatarData, initParam.Mono, initParam.ResourcesList);
        }

        protected void StartDownloadAssetBundle(AvatarData data, MonoBehaviour mono, List<object> resourcesList)
        {
            // The queue list is passed along with the request as the callback's list argument; the
            // path is the slot's folder followed by the prefab ID.
            mono.StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.
                Instance.GetAssetObjectAsync(mono.gameObject, OnPrefabFinishLoadingCallback, resourcesList,
                GetPrefabPath(data.EquipPos) + data.PrefabID.ToString(), true));
        }

        /// <summary>
        /// Drives the sequential chain: for a queue [A, B], A's arrival removes A and starts B, and
        /// B's arrival empties the queue and hands both objects to LoadingFinishedCallback.
        /// </summary>
        protected void OnPrefabFinishLoadingCallback(UnityEngine.Object downloadedGameObject, List<object> curSkinDataList)
        {
            curSkinDataList.RemoveAt(0);
            _loadGameObjectList.Add(downloadedGameObject as GameObject);

            if (curSkinDataList.Count != 0)
            {
                StartDownloadAssetBundle(curSkinDataList[0] as AvatarData, _cacheMonoInstance, curSkinDataList);
            }
            else
            {
                // The callback runs before the static parameter is nulled because it reaches
                // ReleaseResources, which still reads _dataInitParam.
                _dataInitParam.LoadingFinishedCallback(_loadGameObjectList);
                _dataInitParam.LoadingFinishedCallback = null;
                _dataInitParam = null;
            }
        }

        protected void OnSwitchDataFinished(AvatarPosDataInitParam initParam)
        {
            initParam.OnSwitchDataFinishedCallback(initParam.Model);
            initParam.OnSwitchDataFinishedCallback = null;

            ReleaseResources();
        }

		/// <summary>
		/// Rebuilds the displayed role from SkinData and Info, keeping the old model's rotation and
		/// applying it to the new role before the callback fires.
		/// </summary>
		protected System.Collections.IEnumerator SetWindowRoleInstance(AvatarPosDataInitParam initParam, Action<GameObject> callback)
		{
			var initQuaternion = Quaternion.identity;

            if (initParam.Model)
            {
                var instance = initParam.Model;
                initQuaternion = instance.transform.rotation;
                // Destroy only takes effect at the end of the frame, so deactivating first hides
                // the old model at once.
                instance.SetActive(false);
                UnityEngine.Object.Destroy(instance);
                initParam.Model = null;
            }

            Action<GameObject> onCombineFinished = (newRole) =>
            {
                newRole.transform.rotation = initQuaternion;

                if (callback != null)
                {
                    callback(newRole);
                    callback = null;
                }
            };

			var combineSetting = new BaseCombineSetting { MaskName = "Avatar", ShaderName = "WB_InGame/Model_UI" };
			yield return initParam.Mono.StartCoroutine(AvatarManager.Instance.CreateAvatar(initParam.SkinData, initParam.Info, null, combineSetting, onCombineFinished));
		}

        /// <summary>
        /// Nulls the shared lists so the next Init creates fresh ones; after Init, the parameter's
        /// ResourcesList and _resourcesList are the same list.
        /// </summary>
        protected void ReleaseResources()
        {
            _dataInitParam.ResourcesList.Clear();
            _dataInitParam.ResourcesList = null;

            _dataInitParam.Mono = null;

            _loadGameObjectList.Clear();
            _loadGameObjectList = null;

            _resourcesList.Clear();
            _resourcesList = null;

            _cacheMonoInstance = null;
        }
    }

    public class AvatarPosDataController
    {
        private AvatarPosBase[] _baseSwitchers;
        private AvatarPosDataInitParam _initParam;

        public void Init(GameObject model, GameObject[] cur, GameObject[] init)
        {
            if (_baseSwitchers == null)
            {
                // Sized to Weapon + 1 so each AvatarPosType value used here indexes the array; the
                // head position gets the handler that only logs an error.
                _baseSwitchers = new AvatarPosBase[(int)AvatarPosType.Weapon + 1];
                _baseSwitchers[(int)AvatarPosType.Hair] = new AvatarPosOther();
                _baseSwitchers[(int)AvatarPosType.Head] = new AvatarPosNull();
                _baseSwitchers[(int)AvatarPosType.BodyLower] = new AvatarPosBody();
                _baseSwitchers[(int)AvatarPosType.BodyUpper] = new AvatarPosBody();
                _baseSwitchers[(int)AvatarPosType.Waist] = new AvatarPosOther();
                _baseSwitchers[(int)AvatarPosType.Back] = new AvatarPosOther();
                _baseSwitchers[(int)AvatarPosType.Weapon] = new AvatarPosWeapon();
            }

            // The parameter object and its array references are set only on the first call; later
            // calls only swap the model.
            if (_initParam == null)
            {
                _initParam = new AvatarPosDataInitParam();
                _initParam.InitialData = init;
                _initParam.SkinData = cur;
            }

            _initParam.Model = model;
        }

        public void ExecuteEquipOn(bool isUpdate, AvatarData data, PlayerInfo info, MonoBehaviour mono, Action<GameObject> callback)
        {
            SetCurrentParams(isUpdate, data, info, mono, callback);

            mono.StartCoroutine(_baseSwitchers[data.EquipPos].EquipOn(_initParam));
        }

        public void ExecuteEquipOff(bool isUpdate, AvatarData data, PlayerInfo info, MonoBehaviour mono, Action<GameObject> callback)
        {
            SetCurrentParams(isUpdate, data, info, mono, callback);

            mono.StartCoroutine(_baseSwitchers[data.EquipPos].EquipOff(_initParam));
        }

        private void SetCurrentParams(bool isUpdate, AvatarData data, PlayerInfo info, MonoBehaviour mono, Action<GameObject> callback)
        {
            _initParam.IsUpdateMainModel = isUpdate;
            _initParam.Data = data;
            _initParam.Info = info;
            _initParam.Mono = mono;
            _initParam.OnSwitchDataFinishedCallback = callback;

            // The handler's Init runs before its coroutine starts so the static load state points
            // at this request.
            _baseSwitchers[data.EquipPos].Init(_initParam, mono);
        }
    }
}
