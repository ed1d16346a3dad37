/*
 * Keeps a single equip helper component and uses it to put outfits on and take them off a
 * displayed role model. Callers hand over the base body objects through SetHumanInitData and then
 * call Init, which sets up the position data controller, reads the main player's info, seeds the
 * display parts from the current parts and builds the default body ID table. EquipOn and EquipOff
 * pass the work to that controller along with a callback chosen by GetCallback. When a rebuild is
 * needed, the caller's callback is queued, and CreateNewModel cleans up the old model, builds a
 * new one in a coroutine, and dequeues the callback once the new model exists.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;
using System;
using System.Collections.Generic;
using Zenlebex.Framework;

public class AvatarEquipHelper : MonoBehaviour
{
    private static AvatarEquipHelper _instance;

    /// <summary>
    /// Resolves the instance lazily. It reuses the component on the GameObject named "GameSystem",
    /// or adds one there. If no such object exists, it creates a new GameObject named after this
    /// type to hold the component. Later calls return the cached value until Unity reports it as
    /// destroyed.
    /// </summary>
    public static AvatarEquipHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject gameSystem = GameObject.Find("GameSystem");

                gameSystem = gameSystem == null ? new GameObject(typeof(AvatarEquipHelper).ToString()) : gameSystem;

                AvatarEquipHelper temp = gameSystem.GetComponent<AvatarEquipHelper>();

                temp = temp == null ? gameSystem.AddComponent<AvatarEquipHelper>() : temp;

                _instance = temp;
            }
            return _instance;
        }
    }

    /// <summary>
    /// These base body parts reach the position data controller only through Init.
    /// </summary>
    private GameObject[] _humanInitData;

    public GameObject[] HumanCurrentData
    {
        get { return _humanCurrentData; }

        set { _humanCurrentData = value; }
    }

    /// <summary>
    /// Has six slots, the same as _humanDisplayData. Init copies these slots into the display
    /// array, and a finished rebuild copies the display array back here only when
    /// _isUpdateMainPlayer is set.
    /// </summary>
    private GameObject[] _humanCurrentData = new GameObject[6];

    private GameObject _roleInstance;

    private Dictionary<int, Dictionary<int, int>> _humanBaseData;

    public Dictionary<int, Dictionary<int, int>> HumanBaseDressID
    {
        get
        {
            return _humanBaseData;
        }
    }

    public void SetHumanInitData(GameObject[] roleBaseAsset)
    {
        if (roleBaseAsset == null)
        {
            CommonLogger.Error("[AvatarEquipHelper.SetInitialAvatarGameObject] roleBaseAsset is null");
            return;
        }

        // The array is sized only on the first call. A later, longer roleBaseAsset makes CopyTo
        // throw, and a shorter one leaves the old trailing entries in place.
        if (_humanInitData == null)
        {
            _humanInitData = new GameObject[roleBaseAsset.Length];
        }

        roleBaseAsset.CopyTo(_humanInitData, 0);
    }

    private AvatarPosDataController _skinDataController;

    private GameObject[] _humanDisplayData = new GameObject[6];
    private PlayerInfo _info;
    private bool _isUpdateMainPlayer;

    /// <summary>
    /// Call this after SetHumanInitData, because the controller receives _humanInitData here.
    /// _roleInstance stays null until the first rebuild hands a model to a queued callback.
    /// </summary>
    public void Init()
    {
        _skinDataController = (_skinDataController == null ? new AvatarPosDataController() : _skinDataController);

        _skinDataController.Init(_roleInstance, _humanDisplayData, _humanInitData);

        _info = MainPlayerInfoComponent.Current.Info as PlayerInfo;

        // The display array given to the controller starts as a copy of the current parts, and
        // CreateNewModel builds the model from the display array.
        _humanCurrentData.CopyTo(_humanDisplayData, 0);

        SetHumanBodyBaseData(out _humanBaseData);
    }

    /// <summary>
    /// 穿上套装
    /// </summary>
    /// <param name="isUpdate">是否需要更新模型</param>
    public void EquipOn(AvatarData avatarData, bool isUpdate, Action<GameObject> callback)
    {
        // CreateNewModel's callback reads this flag later to decide whether to refresh the main
        // player's appearance and copy the display parts into the current parts.
        _isUpdateMainPlayer = isUpdate;

        _skinDataController.ExecuteEquipOn(isUpdate, avatarData, _info, this, GetCallback(isUpdate, avatarData, callback, CreateNewModel));
    }

    /// <summary>
    /// 撤下套装
    /// </summary>
    public void EquipOff(AvatarData avatarData, Action<GameObject> callback)
    {
        // Unequipping always asks for a rebuild and always commits the result.
        _isUpdateMainPlayer = true;

        _skinDataController.ExecuteEquipOff(true, avatarData, _info, this, GetCallback(true, avatarData, callback, CreateNewModel));
    }

    private void CreateNewModel(GameObject instance)
    {
        // This flag stays false while the model is rebuilt and is set true again inside the
        // callback.
        AvatarManager.Instance.IsMainAvatarCreated = false;

        Quaternion oriRotation = Quaternion.identity;

        // Uses the retained role if there is one. Before the first rebuild _roleInstance is null,
        // so the instance passed in by the controller is used instead.
        var windowRole = _roleInstance == null ? instance : _roleInstance;

        if (windowRole)
        {
            // The old rotation is carried over so the new model faces the same way.
            oriRotation = windowRole.transform.rotation;

            AvatarManager.Instance.CleanInstance(ref windowRole);
        }

        Action<GameObject> callBack_Short = roleAvatar =>
        {
            windowRole = roleAvatar;

            windowRole.transform.rotation = oriRotation;

            if (_isUpdateMainPlayer)
            {
                AvatarManager.Instance.UpdateSelfAppearance(_humanDisplayData, true);

                _humanDisplayData.CopyTo(_humanCurrentData, 0);
            }

            AvatarManager.Instance.IsMainAvatarCreated = true;

            var callbackQueue = _onFinishedCallbackQueue;

            // Each rebuild consumes only one queued callback. A null entry is still dequeued, but
            // then _roleInstance is not updated.
            if (callbackQueue.Count > 0)
            {
                Action<GameObject> callback = callbackQueue.Dequeue();

                if (callback != null)
                {
                    _roleInstance = windowRole;

                    callback(windowRole);
                }
            }
        };

        BaseCombineSetting combineSettings = new BaseCombineSetting();

        combineSettings.ShaderName = "WB_InGame/Model_UI";

        combineSettings.MaskName = "Avatar";

        combineSettings.IsUseMediatorData = true;

        // The coroutine runs on this component, with no parent transform and with the settings
        // above.
        StartCoroutine(AvatarManager.Instance.CreateAvatar(_humanDisplayData, _info, null, combineSettings, callBack_Short));
    }

    private Action<GameObject> _onFinishedCallback;
    private Queue<Action<GameObject>> _onFinishedCallbackQueue;
    /// <summary>
    /// Returns the caller's callback directly for a hair-linked item when no update is requested,
    /// or for EquipPos 6. Otherwise it queues that callback and returns skinCallback. For example,
    /// IsHairLink 1 with isUpdateModel false goes direct, while the same item with isUpdateModel
    /// true and EquipPos 2 is queued. EquipOff always passes true, so there only EquipPos 6
    /// bypasses the queue.
    /// </summary>
    private Action<GameObject> GetCallback(bool isUpdateModel, AvatarData skinData, Action<GameObject> onFinishedCallback, Action<GameObject> skinCallback)
    {
        if ((skinData.IsHairLink == 1 && !isUpdateModel) || 6 == skinData.EquipPos)
        {
            return onFinishedCallback;
        }

        _onFinishedCallbackQueue = (_onFinishedCallbackQueue == null ? new Queue<Action<GameObject>>() : _onFinishedCallbackQueue);

        _onFinishedCallbackQueue.Enqueue(onFinishedCallback);

        return skinCallback;
    }

    #region 穿上/撤下套装前，记录与恢复人体模型

    private void SetHumanBodyBaseData(out Dictionary<int, Dictionary<int, int>> humanBase)
    {
        // Reads Value01 from the Constant table when the key exists, and otherwise falls back to
        // the given default.
        Func<int, string, int> getID = new Func<int, string, int>(
            (defaultID, constDataKey) =>
            {
                return BaseData<string, Constant>.Data.ContainsKey(constDataKey) ?
                    BaseData<string, Constant>.Data[constDataKey].Value01 :
                    defaultID;
            }
            );

        int baseFUpperID = getID(60415030, "BaseFUpperID");
        int baseFLowerID = getID(60425030, "BaseFLowerID");
        int baseMUpperID = getID(60410030, "BaseMUpperID");
        int baseMLowerID = getID(60420030, "BaseMLowerID");
        // Gender keys are 0 and 1, and slot keys are 2 for upper and 3 for lower. For example, if
        // "BaseFUpperID" is absent, humanBase[0][2] becomes 60415030.
        int gender_F = 0;
        int gender_M = 1;
        int upper = 2;
        int lower = 3;

        humanBase = new Dictionary<int, Dictionary<int, int>>();
        humanBase.Clear();
        humanBase.Add(gender_F, new Dictionary<int, int>()); // 女性
        humanBase.Add(gender_M, new Dictionary<int, int>()); // 男性

        Dictionary<int, int> dicData = humanBase[gender_F];
        dicData.Add(upper, baseFUpperID);
        dicData.Add(lower, baseFLowerID);

        dicData = humanBase[gender_M];
        dicData.Add(upper, baseMUpperID);
        dicData.Add(lower, baseMLowerID);
    }

    #endregion //穿上/撤下套装前，记录与恢复人体模型
}
