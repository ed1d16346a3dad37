/*
 * Singleton MonoBehaviour that maps per-gender inspector lists of avatar part ids to cached
 * prefabs in the role-create scene, and whose public fields hold shared camera, tutorial, quest,
 * GM and interactive-UI values. Awake must run first. It builds the tables every lookup uses for
 * female (0) and male (1): part → id string → prefab, part → id list, and Gender records whose
 * PartIndex rows mirror each list. GetAvatar serves from Gender.Part and falls back to
 * loadAvatarObject. That method takes the prefab from ResourceManager or, when it is absent,
 * starts getAvatarAsync and substitutes a default prefab; the download callback then updates the
 * cache and runs the caller's continuation. The class also maps weapon ids to animator layers,
 * sends the login request for the chosen role slot, and forwards role-create UI calls and
 * delete-role outcomes to one-shot handlers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Zenlebex.Framework;

using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

using Avatar = Zenlebex.Framework.WBAvatarData.Avatar;

/// <summary>
/// Note: 客模块 角色創建場景 Avatar輔助程式
/// Note: Avatar Helper for RoleCreate Scene
/// </summary>
public class AvatarHelper : MonoBehaviour
{
    #region Inspector Variables
    /// <summary>
    /// Each forwarding method (OnConfirmCreate, OnFadeRequestLogin, OnCloseFadeOut, OnRemove)
    /// checks this for null first, so those calls do nothing while it is unassigned.
    /// </summary>
    public UICreateController UICreate;

    /// <summary>
    /// Item ids as decimal strings; a position in a list is the partIndex used by GetAvatarIndex
    /// and GetAvatarPrefabID. Female lists feed gender 0 and male lists gender 1. The first entry
    /// of every list must parse as int for DefaultOfavatarID.
    /// </summary>
    public string[] FemaleHair;
    public string[] FemaleHead;
    public string[] FemaleBodyUpper;
    public string[] FemaleBodyLower;
    public string[] MaleHair;
    public string[] MaleHead;
    public string[] MaleBodyUpper;
    public string[] MaleBodyLower;

    /// <summary>
    /// Indexed by gender (0 or 1) and returned as is by GetAvatar for the Bones part, with no
    /// caching or loading.
    /// </summary>
    public GameObject[] Bones;

    public Color[] SkinColors;

    /// <summary>
    /// Awake replaces this with two new Gender objects, so anything set in the inspector is
    /// discarded.
    /// </summary>
    public Gender[] AvatarGender;

    public Dictionary<string, object> AccountMiscData;

    [HideInInspector]
    public int RolesColumn;
    [HideInInspector]
    public int RaidBossHp;
    [HideInInspector]
    public int RaidBossHpMax;

    #region 新手相关
    [HideInInspector]
    public int OnTutorial;
    [HideInInspector]
    public bool? IsCreateRoleSuccess;
    [HideInInspector]
    public int TutorialStep;
    #endregion

    [HideInInspector]
    public float ThreePersonCameraInitDistance;
    [HideInInspector]
    public float ThreePersonCameraInitForwardY;

    #region 互動型 UI 相關
    [HideInInspector]
    public bool UIInteractiveTrigger;
    public int UIInteractiveMobActorEntityID;
    public MenuToggle UIInteractiveMenuToggle;
    [HideInInspector]
    public int UIInteractiveRewardItemCounter;
    [HideInInspector]
    public int UIInteractiveRewardCoinCounter;
    [HideInInspector]
    public int UIInteractiveRewardMemoryCounter;
    [HideInInspector]
    public Dictionary<string, int> UIInteractiveRewardCounterDic = new Dictionary<string, int>();
    [HideInInspector]
    public System.Action UIInteractiveRewardUpdate;

    #endregion

    [HideInInspector]
    public bool MarketVersionGMFlag;

    [HideInInspector]
    public bool OnplayerControllCamera;

    [HideInInspector]
    public bool IsSkipAssetBundleLoading;

    [HideInInspector]
    public int TotalArea;
    [HideInInspector]
    public int CurrArea;

    [HideInInspector]
    public int StartUIShowType;
    [HideInInspector]
    public int FinishUIShowCondition;
    [HideInInspector]
    public int FinishUIShowType;
    [HideInInspector]
    public int LastCompleteQuestComponent;

    [HideInInspector]
    public bool GmLevel;
    [HideInInspector]
    public List<string> GmCommandList = new List<string>();

    [HideInInspector]
    public bool IsFollowCameraBattle = true;
    [HideInInspector]
    public bool FollowCameraToggle = true;
    [HideInInspector]
    public bool IsLookNextMob = true;
    [HideInInspector]
    public string StartUIShowPara = string.Empty;
    [HideInInspector]
    public bool IsFloatingTextEffext = true;
    [HideInInspector]
    public string LastBgmName = string.Empty;
    [HideInInspector]
    public string NowBgmName = string.Empty;
    [HideInInspector]
    public float LeftRightRotateSpeed = 1f;
    #endregion

    public int[] InitWeaponIndex = new int[5];

    public string AvatarData = "[]";

    public float BombSlowGap = 0.002f;

    public float BombSlowTimeScale = 1.0f;

    public static readonly int MinWeapon = 60090000;
    public static readonly int MaxWeapon = 60099999;

    #region Private Vars

    /// <summary>
    /// Assigned in Awake; Instance returns null before that, and a later Awake on another component
    /// replaces it.
    /// </summary>
    private static AvatarHelper _instance;

    public static AvatarHelper Instance
    {
        get
        {
            return AvatarHelper._instance;
        }
    }

    /// <summary>
    /// Per-gender cache [0 female, 1 male]: part → item id string → prefab. The Clean methods set
    /// entries to null rather than removing them, so the key stays and GetAvatar still takes its
    /// cached branch.
    /// </summary>
    private Dictionary<Avatar, Dictionary<string, GameObject>>[] _gameObjectIndexList;
    /// <summary>
    /// Per gender, part → the inspector id array itself, so a list position here is the same
    /// position in FemaleHair and the other lists.
    /// </summary>
    private Dictionary<Avatar, string[]>[] _stringIndexList;

    private string _resourceBasePath;

    private Dictionary<string, GameObject> _femaleHair;
    private Dictionary<string, GameObject> _femaleHead;
    private Dictionary<string, GameObject> _femaleBodyUpper;
    private Dictionary<string, GameObject> _femaleBodyLower;

    private Dictionary<string, GameObject> _maleHair;
    private Dictionary<string, GameObject> _maleHead;
    private Dictionary<string, GameObject> _maleBodyUpper;
    private Dictionary<string, GameObject> _maleBodyLower;

    /// <summary>
    /// Ids with a download in flight. getAvatarAsync adds one entry per download and each callback
    /// removes one occurrence, so an id requested twice appears twice until both finish.
    /// </summary>
    private List<int> _waitForLoading = new List<int>();

    /// <summary>
    /// One-shot handler: OnDeleteRoleSuccess clears it after running it, and assigning again
    /// replaces one still pending.
    /// </summary>
    private Action _onDelectRoleEvent;

    private Action _onDelectRoleFailedEvent;

    #region 相機距離組合
    /// <summary>
    /// Role slot sent by OnRequestLogin; -1 means none is chosen and no request is sent. Awake
    /// resets it to -1.
    /// </summary>
    [HideInInspector]
    public int Order = -1;
    [HideInInspector]
    public int SceneGroupID = -1;
    [HideInInspector]
    public int SceneID = -1;
    [HideInInspector]
    public int MissionElementID = -1;
    [HideInInspector]
    public int SceneElementID = -1;
    [HideInInspector]
    public int MissionSceneMainID = -1;
    [HideInInspector]
    public int NextGuideSceneGroupID = -1;
    [HideInInspector]
    public int VersionResult = -999;
    [HideInInspector]
    public int RaidFreeTicket = -1;
    /// <summary>
    /// Scene main IDs of the quests the player has finished (PlayerInfo reads them).
    /// </summary>
    [HideInInspector]
    public HashSet<int> FinishedQuests = new HashSet<int>();
    #endregion

    #region 角色攻击检查状态

    /// <summary>
    /// Stays -1 until SetIntroCheckWeaponState is called.
    /// </summary>
    private int _introCheckState = -1;
    public int IntroCheckWeaponState
    {
        get
        {
            return _introCheckState;
        }
    }
    #endregion

    #region 保存切场景之前的数据
    [HideInInspector]
    public Vector3 SaveCameraPos = Vector3.zero;
    [HideInInspector]
    public Vector3 SavePlayerForward = Vector3.zero;
    #endregion

    #region Setting参数
    /// <summary>
    /// The setter stores ten times the given value, so the getter returns the scaled figure:
    /// setting 0.5 reads back 5. The initial 1 is not scaled until the first set.
    /// </summary>
    private float _backCameraScale = 1f;
    public float BackCameraScale
    {
        set
        {
            _backCameraScale = value;
            _backCameraScale = _backCameraScale * 10;
        }
        get
        {
            return _backCameraScale;
        }
    }
    /// <summary>
    /// Same rule as BackCameraScale: setting 0.3 reads back 3.
    /// </summary>
    private float _lockOnFollowUpCameraScale = 1f;
    public float LockOnFollowUpCameraScale
    {
        set
        {
            _lockOnFollowUpCameraScale = value;
            _lockOnFollowUpCameraScale = _lockOnFollowUpCameraScale * 10;
        }
        get
        {
            return _lockOnFollowUpCameraScale;
        }
    }
    public float UpDownRotateSpeed = 1f;
    public float ZoomSpeed = 1f;
    private bool _isWeaponStatePropertyInit;
    public bool IsWeaponStatePropertyInit
    {
        get
        {
            return _isWeaponStatePropertyInit;
        }
    }
    #endregion

    #endregion

    /// <summary>
    /// For both genders and every part value 0–6 except Bones that has an id list, nulls each
    /// cached prefab and the matching Gender.Part entry keyed by PartIndex[j][k]. Keys are kept, so
    /// the next GetAvatar finds a null object and reloads. j, the enum's integer value, serves as
    /// the Part/PartIndex slot, the same convention GetAvatar follows with (int)part.
    /// </summary>
    public void CleanAllAvatarPrefabs()
    {
        for (int i = 0; i < 2; ++i)
        {
            for (int j = 0; j < 7; ++j)
            {
                Avatar avatar = (Avatar)j;
                if (avatar == Avatar.Bones)
                    continue;

                if (_stringIndexList[i].ContainsKey(avatar))
                {
                    for (int k = 0; k < _stringIndexList[i][avatar].Length; ++k)
                    {
                        if (_gameObjectIndexList[i][avatar].ContainsKey(_stringIndexList[i][avatar][k]))
                        {
                            _gameObjectIndexList[i][avatar][_stringIndexList[i][avatar][k]] = null;

                            //Remove from Instantiate List.
                            if (_instance.AvatarGender[i].Part[j].ContainsKey(_instance.AvatarGender[i].PartIndex[j][k]))
                                _instance.AvatarGender[i].Part[j][_instance.AvatarGender[i].PartIndex[j][k]] = null;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Single-item form of CleanAllAvatarPrefabs. It first finds the list position of avatarIndex
    /// (last match wins; with no match stringIndex keeps the id itself). Example: MaleHead
    /// {"201","202"} and avatarIndex 202 give stringIndex 1, then cache key "202" and Part[head
    /// slot][PartIndex[head slot][1]] are nulled.
    /// </summary>
    public void CleanAvatarPrefabs(int gender, Avatar part, int avatarIndex)
    {
        var stringIndex = avatarIndex;
        for (int i = 0; i < _stringIndexList[gender][part].Length; i++)
        {
            if (_stringIndexList[gender][part][i].CompareTo(avatarIndex.ToString()) == 0)
                stringIndex = i;
        }
        if (_gameObjectIndexList[gender][part].ContainsKey(avatarIndex.ToString()))
        {
            _gameObjectIndexList[gender][part][avatarIndex.ToString()] = null;

            //Remove from Instantiate List.
            if (_instance.AvatarGender[gender].Part[(int)part].ContainsKey(_instance.AvatarGender[gender].PartIndex[(int)part][stringIndex]))
                _instance.AvatarGender[gender].Part[(int)part][_instance.AvatarGender[gender].PartIndex[(int)part][stringIndex]] = null;
        }
    }

    public void OnConfirmCreate()
    {
        if (UICreate != null)
        {
            UICreate.OnChecked();
        }
    }

    /// <summary>
    /// Every other method indexes the tables built here. Each of the eight inspector lists is
    /// paired with a new cache dictionary and a PartIndex row of the same length. PartIndex rows
    /// 0–3 serve hair, head, upper and lower body, and rows 4–5 stay null. The Gender.Part
    /// dictionaries are created later by AddPart.
    /// </summary>
    public void Awake()
    {
        _instance = this;

        _resourceBasePath = "ResourcesAB/BaseAvatar/";

        _instance.AvatarGender = new Gender[2];
        _gameObjectIndexList = new Dictionary<Avatar, Dictionary<string, GameObject>>[2];
        _stringIndexList = new Dictionary<Avatar, string[]>[2];
        for (int i = 0; i < 2; ++i)
        {
            _instance.AvatarGender[i] = new Gender();
            _gameObjectIndexList[i] = new Dictionary<Avatar, Dictionary<string, GameObject>>();

            //Init Strings.
            _stringIndexList[i] = new Dictionary<Avatar, string[]>();
        }

        _femaleHair = new Dictionary<string, GameObject>();
        _gameObjectIndexList[0].Add(Avatar.Hair, _femaleHair);
        _stringIndexList[0].Add(Avatar.Hair, FemaleHair);
        // PartIndex rows start as zeros; a slot holds an item id only after loadAvatarObject's
        // AddPart has stored that position.
        _instance.AvatarGender[0].PartIndex[0] = new int[FemaleHair.Length];

        _femaleHead = new Dictionary<string, GameObject>();
        _gameObjectIndexList[0].Add(Avatar.Head, _femaleHead);
        _stringIndexList[0].Add(Avatar.Head, FemaleHead);
        _instance.AvatarGender[0].PartIndex[1] = new int[FemaleHead.Length];

        _femaleBodyUpper = new Dictionary<string, GameObject>();
        _gameObjectIndexList[0].Add(Avatar.BodyUpper, _femaleBodyUpper);
        _stringIndexList[0].Add(Avatar.BodyUpper, FemaleBodyUpper);
        _instance.AvatarGender[0].PartIndex[2] = new int[FemaleBodyUpper.Length];

        _femaleBodyLower = new Dictionary<string, GameObject>();
        _gameObjectIndexList[0].Add(Avatar.BodyLower, _femaleBodyLower);
        _stringIndexList[0].Add(Avatar.BodyLower, FemaleBodyLower);
        _instance.AvatarGender[0].PartIndex[3] = new int[FemaleBodyLower.Length];

        _maleHair = new Dictionary<string, GameObject>();
        _gameObjectIndexList[1].Add(Avatar.Hair, _maleHair);
        _stringIndexList[1].Add(Avatar.Hair, MaleHair);
        _instance.AvatarGender[1].PartIndex[0] = new int[MaleHair.Length];

        _maleHead = new Dictionary<string, GameObject>();
        _gameObjectIndexList[1].Add(Avatar.Head, _maleHead);
        _stringIndexList[1].Add(Avatar.Head, MaleHead);
        _instance.AvatarGender[1].PartIndex[1] = new int[MaleHead.Length];

        _maleBodyUpper = new Dictionary<string, GameObject>();
        _gameObjectIndexList[1].Add(Avatar.BodyUpper, _maleBodyUpper);
        _stringIndexList[1].Add(Avatar.BodyUpper, MaleBodyUpper);
        _instance.AvatarGender[1].PartIndex[2] = new int[MaleBodyUpper.Length];

        _maleBodyLower = new Dictionary<string, GameObject>();
        _gameObjectIndexList[1].Add(Avatar.BodyLower, _maleBodyLower);
        _stringIndexList[1].Add(Avatar.BodyLower, MaleBodyLower);
        _instance.AvatarGender[1].PartIndex[3] = new int[MaleBodyLower.Length];

        #region 相機距離組合

        Order = -1;
        SceneGroupID = -1;
        MissionElementID = -1;
        MissionSceneMainID = -1;

        // Snapshots the controller's static defaults at startup.
        ThreePersonCameraInitDistance = ThreePersonCameraController.InitDistance;
        ThreePersonCameraInitForwardY = ThreePersonCameraController.InitForwardY;
        #endregion

        Singleton<NotificationManager>.Instance.Refresh();

        #region 拿 PlayerPrefabs 的跟蹤系統開關值
        //取得上次保存的開關值 0:不開啟 1:開啟
        IsFollowCameraBattle = PlayerPrefs.GetInt("IsCameraAutoAdjust", 0) == 0 ? false : true;
        // A missing key gives 0 for auto-adjust (off, overriding the true initializer) and 1 for
        // auto-target (on); any nonzero stored value means on.
        IsLookNextMob = PlayerPrefs.GetInt("IsCameraAutoTarget", 1) == 0 ? false : true;
        #endregion
    }

    public void Start()
    {
    }

    public void OnDestroy()
    {
    }

    public void OnLevelWasLoaded(int index)
    {
        // Cleared on every scene load.
        UIInteractiveTrigger = false;
    }

    /// <summary>
    /// 取得角色 GameObject
    /// </summary>
    /// <param name="gender">性別0=女1=男</param>
    /// <param name="part">類別</param>
    /// <param name="avatarIndex">道具ID(rename)AvatarPrefab</param>
    /// <param name="deliCallBack">下一個要執行的工作</param>
    /// <param name="deliParaObj">下一個要執行的工作所帶的參數</param>
    /// <returns>GameObject</returns>
    public GameObject GetAvatar(int gender, Avatar part, int avatarIndex = 0, Action<List<object>> deliCallBack = null, List<object> deliParaObj = null)
    {
        // 骨架是單一組
        GameObject avatarObject = null;
        // Bones bypass all caches. For a part with an id list, a known key reads Gender.Part by
        // the integer id. A null there, or a name other than the id string (for instance a prefab
        // stored under another id), triggers loadAvatarObject. GetAvatar never calls deliCallBack
        // itself; it runs only when a download is started.
        if (part == Avatar.Bones)
            avatarObject = Bones[gender];
        else if(_gameObjectIndexList[gender].ContainsKey(part))
        {
            if (_gameObjectIndexList[gender][part].ContainsKey(avatarIndex.ToString()))
            {
                avatarObject = _instance.AvatarGender[gender].Part[(int)part][avatarIndex];
                if (avatarObject == null || avatarObject.name.CompareTo(avatarIndex.ToString()) != 0)
                    avatarObject = loadAvatarObject(gender, part, avatarIndex, deliCallBack, deliParaObj);
            }
            else
            {
                avatarObject = loadAvatarObject(gender, part, avatarIndex, deliCallBack, deliParaObj);
            }
        }
        else
        {
             // Parts without an id list are only read from Gender.Part, never loaded.
             avatarObject = _instance.AvatarGender[gender].Part[(int)part][avatarIndex];
        }

        return avatarObject;
    }

    /// <summary>
    /// 載入部位資源，找不到時非同步下載並先用預設部位
    /// </summary>
    private GameObject loadAvatarObject(int gender, Avatar part, int avatarIndex, Action<List<object>> deliCallBack, List<object> deliParaObj)
    {
        // Finds the list position of the id (last match wins, else the id itself), then asks
        // ResourceManager synchronously. On a miss it starts getAvatarAsync and uses the
        // DefaultOfavatarID prefab, so the caller gets an object at once. Example: FemaleHair
        // {"101","102"} with 102 not loaded: the download starts, and the prefab for "101" is
        // cached under "102" with PartIndex[hair slot][1]=102. The return reads back the value
        // AddPart just stored.
        var key = avatarIndex.ToString();
        var stringIndex = avatarIndex;
        for (int i = 0; i < _stringIndexList[gender][part].Length; i++)
        {
            if (_stringIndexList[gender][part][i].CompareTo(key) == 0)
                stringIndex = i;
        }

        GameObject prefab = (GameObject)Singleton<ResourceManager>.Instance.GetAsset(_resourceBasePath + key);
        if (prefab == null)
        {
            StartCoroutine(getAvatarAsync(gender, part, avatarIndex, deliCallBack, deliParaObj));
            prefab = (GameObject)Singleton<ResourceManager>.Instance.GetAsset(_resourceBasePath + DefaultOfavatarID(avatarIndex).ToString());
        }

        _gameObjectIndexList[gender][part][key] = prefab;
        _instance.AvatarGender[gender].AddPart(part, stringIndex, avatarIndex, _gameObjectIndexList[gender][part][key]);
        return _instance.AvatarGender[gender].Part[(int)part][_instance.AvatarGender[gender].PartIndex[(int)part][stringIndex]];
    }

    /// <summary>
    /// Scans the eight lists in a fixed order, female before male. id holds the first entry of the
    /// list being scanned, so a match returns that list's first id. Example: MaleHead {"201","202"}
    /// with 202 gives 201. An id found in two lists takes the earlier one, and no match returns 0.
    /// </summary>
    public int DefaultOfavatarID(int avatarID)
    {
        var id = 0;
        for (int i = 0; i < FemaleHair.Length; i++)
        {
            if (i == 0) id = int.Parse(FemaleHair[i]);
            if (FemaleHair[i].CompareTo(avatarID.ToString()) == 0)
                return id;
        }
        for (int i = 0; i < FemaleHead.Length; i++)
        {
            if (i == 0) id = int.Parse(FemaleHead[i]);
            if (FemaleHead[i].CompareTo(avatarID.ToString()) == 0)
                return id;
        }
        for (int i = 0; i < FemaleBodyUpper.Length; i++)
        {
            if (i == 0) id = int.Parse(FemaleBodyUpper[i]);
            if (FemaleBodyUpper[i].CompareTo(avatarID.ToString()) == 0)
                return id;
        }
        for (int i = 0; i < FemaleBodyLower.Length; i++)
        {
            if (i == 0) id = int.Parse(FemaleBodyLower[i]);
            if (FemaleBodyLower[i].CompareTo(avatarID.ToString()) == 0)
                return id;
        }
        for (int i = 0; i < MaleHair.Length; i++)
        {
            if (i == 0) id = int.Parse(MaleHair[i]);
            if (MaleHair[i].CompareTo(avatarID.ToString()) == 0)
                return id;
        }
        for (int i = 0; i < MaleHead.Length; i++)
        {
            if (i == 0) id = int.Parse(MaleHead[i]);
            if (MaleHead[i].CompareTo(avatarID.ToString()) == 0)
                return id;
        }
        for (int i = 0; i < MaleBodyUpper.Length; i++)
        {
            if (i == 0) id = int.Parse(MaleBodyUpper[i]);
            if (MaleBodyUpper[i].CompareTo(avatarID.ToString()) == 0)
                return id;
        }
        for (int i = 0; i < MaleBodyLower.Length; i++)
        {
            if (i == 0) id = int.Parse(MaleBodyLower[i]);
            if (MaleBodyLower[i].CompareTo(avatarID.ToString()) == 0)
                return id;
        }
        return 0;
    }
    public enum GetAvatarIndexType
    {
        AvatarManager_GetInitialAvatar,
        AvatarManager_DisplayCharacterDetails,
        WBSkinMeshCombineContainer_CreateAvatar,
        WBSkinMeshCombineContainer_OnApplyCharacter,
        WBSkinMeshCombineContainer_OnChangeGender,
        WBSkinMeshCombineContainer_OnRefreshFace,
        WBSkinMeshCombineContainer_OnRefreshHair,
    }
    /// <summary>
    /// 取得目前要用的道具部位資料索引值
    /// </summary>
    /// <param name="gender">性別0=女1=男</param>
    /// <param name="part">類別</param>
    /// <param name="partIndex">部位對應的Index</param>
    /// <param name="deliCallBack">下一個要執行的工作</param>
    /// <param name="deliParaObj">下一個要執行的工作所帶的參數</param>
    /// <returns>int</returns>
    public int GetAvatarIndex(int gender, Avatar part, int partIndex, Action<List<object>> deliCallBack, List<object> deliParaObj)
    {
        // Wraps the caller's continuation in a list tagged AvatarHelper_GetAvatarIndex.
        // GetAvatarCallback reads indexes 0, 4 and 5, so the add order must stay. The id loaded is
        // the list entry at partIndex, parsed as int. When that id appears once in the list, the
        // return equals it after the load. deliCallBack runs only if a download was started.
        List<object> deliParaObject = new List<object>();
        deliParaObject.Add(AvatarHelper.GetAvatarType.AvatarHelper_GetAvatarIndex);
        deliParaObject.Add(gender);
        deliParaObject.Add(part);
        deliParaObject.Add(partIndex);
        deliParaObject.Add(deliCallBack);
        deliParaObject.Add(deliParaObj);

        this.GetAvatar(gender, part, int.Parse(_stringIndexList[gender][part][partIndex]), new Action<List<object>>(GetAvatarCallback), deliParaObject);

        return _instance.AvatarGender[gender].PartIndex[(int)part][partIndex];
    }

    /// <summary>
    /// 取得目前要用的道具ID 例如換血
    /// </summary>
    /// <param name="gender">性別0=女1=男</param>
    /// <param name="partIndex">部位對應的Index</param>
    /// <param name="part">類別</param>
    /// <returns>int</returns>
    public int GetAvatarPrefabID(int gender, int partIndex, Avatar part)
    {
        // Parses the list entry at that position without loading anything; note the parameter
        // order differs from GetAvatarIndex's (part before partIndex there).
        return int.Parse(_stringIndexList[gender][part][partIndex]);
    }

    /// <summary>
    /// Animator layer numbers; layer 4 has no name here.
    /// </summary>
    public enum WeaponAinmatorLayer
    {
        ShortSword = 1,
        LongSword = 2,
        GreatSword = 3,
        Stick = 5,
        Staff = 6,
    }

    /// <summary>
    /// 取得武器對應的動畫層
    /// </summary>
    /// <param name="weaponID">武器ID</param>
    /// <returns>Weapon Layer Index</returns>
    public int GetAinmatorLayer(int weaponID)
    {
        // The utility's weapon index maps 0→1, 1→2, 2→3, 3→6 (Staff) and 4→5 (Stick); any other
        // index passes through unchanged. An AvatarGroupData entry for the weapon id overrides the
        // mapped value with its ActionStyleID.
        var weaponIndex = Common.WeaponUtility.GetWeaponIndex(weaponID);

        switch (weaponIndex)
        {
            case 0:
                weaponIndex = (int)WeaponAinmatorLayer.ShortSword;
                break;
            case 1:
                weaponIndex = (int)WeaponAinmatorLayer.LongSword;
                break;
            case 2:
                weaponIndex = (int)WeaponAinmatorLayer.GreatSword;
                break;
            case 4:
                weaponIndex = (int)WeaponAinmatorLayer.Stick;
                break;
            case 3:
                weaponIndex = (int)WeaponAinmatorLayer.Staff;
                break;
        }

        if (AvatarGroupData.Data.ContainsKey(weaponID))
            return AvatarGroupData.Data[weaponID].ActionStyleID;
        else
            return weaponIndex;
    }

    /// <summary>
    /// Replaces any pending success handler; the failed handler is set separately below.
    /// </summary>
    public void AssignDeletRoleEvent(Action action)
    {
        _onDelectRoleEvent = action;
    }
    public void AssignDeletRoleFailedEvent(Action action)
    {
        _onDelectRoleFailedEvent = action;
    }
    /// <summary>
    /// Runs the success handler and clears it, so it fires once; the failed handler is left in
    /// place. OnDeleteRoleFailed works the same way the other way round.
    /// </summary>
    public void OnDeleteRoleSuccess()
    {
        if (_onDelectRoleEvent != null)
        {
            _onDelectRoleEvent();
        }

        _onDelectRoleEvent = null;
    }
    public void OnDeleteRoleFailed()
    {
        if (_onDelectRoleFailedEvent != null)
        {
            _onDelectRoleFailedEvent();
        }

        _onDelectRoleFailedEvent = null;
    }
    /// <summary>
    /// Does nothing while Order is -1. Order and OnTutorial are cast to byte, so only values 0–255
    /// pass unchanged. FlowIndex is always 0, and the main UI mediator receives the same value
    /// before sending. When NetworkManager has no Services, the request is built but not sent.
    /// </summary>
    public void OnRequestLogin()
    {
        //Login
        if (AvatarHelper.Instance.Order != -1)
        {
            RequestLoginToGame requestToRoleLogin = new RequestLoginToGame((byte)OpCode.LoginToGame);

            requestToRoleLogin.RoleIndex = (byte)AvatarHelper.Instance.Order;
            requestToRoleLogin.FlowIndex = 0;
            BasePlayerInfoMediator<MainUIMediator>.Instance.SetFlowIndex(requestToRoleLogin.FlowIndex);
            requestToRoleLogin.TutorialIndex = (byte)OnTutorial;

            if (Singleton<NetworkManager>.Instance.Services != null)
                Singleton<NetworkManager>.Instance.Services.Peer.SendPeerOperationRequest((byte)OpCode.LoginToGame, requestToRoleLogin.Parameters, true, (byte)0, true);
        }
    }
    /// <summary>
    /// Passes OnRequestLogin to UICreate.OnFadeOut, leaving the login request to that call; without
    /// UICreate nothing happens.
    /// </summary>
    public void OnFadeRequestLogin()
    {
        if (UICreate != null)
        {
            UICreate.OnFadeOut(OnRequestLogin);
        }
    }
    public void OnCloseFadeOut()
    {
        if (UICreate != null)
        {
            UICreate.OnCloseFadeOut();
        }
    }
    public void OnRemove()
    {
        if (UICreate != null)
        {
            UICreate.OnRemove();
        }
    }

    /// <summary>
    /// 非同步取得角色的GameObject
    /// </summary>
    /// <param name="gender">性別0=女1=男</param>
    /// <param name="part">類別</param>
    /// <param name="avatarIndex">道具ID</param>
    /// <param name="deliCallBack">下一個要執行的工作</param>
    /// <param name="deliParaObj">下一個要執行的工作所帶的參數</param>
    /// <returns>IEnumerator</returns>
    private IEnumerator getAvatarAsync(int gender, Avatar part, int avatarIndex, Action<List<object>> deliCallBack, List<object> deliParaObj)
    {
        // The list order (gender, part, id, deliCallBack, deliParaObj) matches the indexes
        // getAvatarAsyncCallback reads. The id goes into _waitForLoading before the download
        // starts. UIPrefabManager loads the same path loadAvatarObject missed and is given
        // getAvatarAsyncCallback as its completion.
        List<object> paraObj = new List<object>();
        paraObj.Add(gender);
        paraObj.Add(part);
        paraObj.Add(avatarIndex);
        paraObj.Add(deliCallBack);
        paraObj.Add(deliParaObj);
        _waitForLoading.Add(avatarIndex);

        yield return StartCoroutine(Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(gameObject, new OBDATEC.UIPrefabManager.UnityObjectCallback(getAvatarAsyncCallback), paraObj, _resourceBasePath + avatarIndex, true));
    }

    private void getAvatarAsyncCallback(UnityEngine.Object downloadedObj, List<object> paraObj)
    {
        // On success only the string-keyed cache is overwritten; Gender.Part keeps the fallback
        // until a later loadAvatarObject stores again through AddPart. A null result leaves the
        // fallback cached. Either way the id leaves _waitForLoading and deliCallBack is invoked
        // with its parameters.
        if (downloadedObj != null)
        {
            _gameObjectIndexList[(int)paraObj[0]][(Avatar)(int)paraObj[1]][((int)paraObj[2]).ToString()] = (GameObject)downloadedObj;
        }
        _waitForLoading.Remove((int)paraObj[2]);
        ((Action<List<object>>)paraObj[3])((List<object>)paraObj[4]);
    }
    // 設定自己裝備的流程函數
    private void GetAvatarCallback(List<object> paraObj)
    {
        // Dispatches on the tag placed first in the list. Only AvatarHelper_GetAvatarIndex is
        // handled, running the continuation at index 4 with its parameters at index 5; other tags
        // do nothing.
        switch ((GetAvatarType)((int)paraObj[0]))
        {
            case GetAvatarType.AvatarHelper_GetAvatarIndex:
                ((Action<List<object>>)paraObj[4])((List<object>)paraObj[5]);
                break;
        }
    }
    /// <summary>
    /// 設定登入檢查的武器初始狀態
    /// </summary>
    /// <param name="weaponState">武器初始狀態</param>
    public void SetIntroCheckWeaponState(int weaponState)
    {
        _introCheckState = weaponState;
    }
    public void SetWeaponStatePropertyInitState(bool value)
    {
        // The only writer of IsWeaponStatePropertyInit, which is false until called.
        _isWeaponStatePropertyInit = value;
    }
    /// <summary>
    /// 性別
    /// </summary>
    [Serializable]
    public class Gender
    {
        /// <summary>
        /// Six slots indexed by (int)part; each dictionary maps item id to prefab and is created by
        /// the first AddPart for that slot.
        /// </summary>
        public Dictionary<int, GameObject>[] Part;
        /// <summary>
        /// Six rows indexed by (int)part; a row maps list position to item id. Awake allocates rows
        /// 0–3 only.
        /// </summary>
        public int[][] PartIndex;

        public Gender()
        {
            Part = new Dictionary<int, GameObject>[6];
            PartIndex = new int[6][];
        }

        /// <summary>
        /// Records avatarID at position index, then stores value under that id, replacing any
        /// existing entry. The row must already be allocated and index within its length, or the
        /// array access throws.
        /// </summary>
        public void AddPart(Avatar part, int index, int avatarID, GameObject value)
        {
            PartIndex[(int)part][index] = avatarID;

            if (Part[(int)part] == null)
                Part[(int)part] = new Dictionary<int, GameObject>();

            if (Part[(int)part].ContainsKey(PartIndex[(int)part][index]))
                Part[(int)part][PartIndex[(int)part][index]] = value;
            else
                Part[(int)part].Add(PartIndex[(int)part][index], value);
        }
    }
    /// <summary>
    /// Tags stored as the first element of a continuation's parameter list; GetAvatarCallback acts
    /// on AvatarHelper_GetAvatarIndex only.
    /// </summary>
    public enum GetAvatarType
    {
        AvatarHelper_GetAvatarIndex,
        AvatarEquipHelper_EquipHeadWearOff,
        AvatarManager_SingleEquipChange,
        AvatarManager_CreateAvatar,
        AvatarManager_GetInitialAvatar,
        AvatarManager_DisplayCharacterDetails,
        PlayerInfoComponent_HeadWearDataUpdate,
        PlayerInfoComponent_OnAvatarAssetBundleCallback,
        WBSkinMeshCombineContainer_CreateAvatar,
        WBSkinMeshCombineContainer_OnApplyCharacter,
        WBSkinMeshCombineContainer_OnChangeGender,
        WBSkinMeshCombineContainer_OnRefreshFace,
        WBSkinMeshCombineContainer_OnRefreshHair,
    }
}
