/*
 * Runs the awakening screen from opening to closing. SetSearchingSkillID, when used, stores the
 * skill context and owner UIGroupManager before TurnOn. TurnOn registers OnTurnOffAllUI with
 * UIStateRecorder, raises a blocking panel and starts a coroutine that loads two atlases and the
 * awakening weapon list in order, then plays the opening tween. After the tween and a 0.2 s wait,
 * it wires the top bar, opens the vertex list, starts the background drift in Update and lowers
 * the block. Every close path ends in TurnOff, which plays the reverse tween, then unregisters,
 * destroys the object and fires CloseDelegate.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using OBDATEC;

/// <summary>
/// <see cref="UIAwakeController"/> 主要負責以下兩件事：<br />
/// 1. 收集 UI 相關的指標以供後續互動使用。<br />
/// 2. 下載並且創造自己的 UI 的 Prefab
/// </summary>
public class UIAwakeController : MonoBehaviour
{
    private const string _curPrefabPath = "ResourcesAB/CommonUINew/";

    public PlayTweenController TweenController;
    public UIAwakeList AwakeVertexList;
    public UIAwakeTop AwakeTop;
    public UIAwakePieceList AwakePieceList;
    public UIAwakeInfo AwakeInfo;
    public UIAwakeSkillInfo SkillInfoPage;
    public UITexture AwakeBackground;
    /// <summary>
    /// Scales panel movement into background UV offset in Update: panel x of -500 with 10000 gives
    /// a UV x of 0.05.
    /// </summary>
    public int UVRectDivisor = 10000;
    public UIPanel ListPanel;
    public BoxCollider ListCollider;

    /// <summary>
    /// Starts as an empty action so TurnOff can call it; it is set to null after the first call, so
    /// it fires once.
    /// </summary>
    public Action CloseDelegate = () => { };
    private UIObjMainPageTopInfo _curMainPageTop;
    private UIGroupManager _curUIManager;
    /// <summary>
    /// -1 means there is no skill context, so Return goes to MainPage instead of rebuilding the
    /// skill slot page.
    /// </summary>
    private int _curSkillID = -1;
    private SkillSlotRebuildInfo _curRebuildInfo;

    /// <summary>
    /// Panel transform whose x position Update tracks; _isStartDetect stays false until the opening
    /// sequence has cached that position.
    /// </summary>
    private Transform _autoFixTrans;
    private bool _isStartDetect;
    private float _cachePanelX;

    [ContextMenu("Execute")]
    public void TestStateRecord()
    {
        UIStateRecorder.Instance.TurnOffAllOpenedUI();
    }
    
    public void OnPiecePageClicked()
    {
        AwakePieceList.TurnOn();
        AwakePieceList.gameObject.SetActive(true);
    }

    public void OnCloseButtonClicked()
    {
        _curUIManager.Close();

        TurnOff();

        Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, true, "UIAwakeController.OnCloseButtonClicked");
    }

    public void OnReturnButtonClicked()
    {
        if (_curSkillID == -1)
        {
            _curUIManager.Change("MainPage");

            TurnOff();
        }
        else
        {
            // Loads the skill slot page prefab under UI Root; SkillSlotPageCallback finishes the
            // switch.
            StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, SkillSlotPageCallback, _curPrefabPath + "SkillSlotPage", "UI Root", true));
        }
    }

    /// <summary>
    /// Callback given to UIStateRecorder in TurnOn; it closes any active child page before closing
    /// this screen.
    /// </summary>
    public void OnTurnOffAllUI()
    {
        if (SkillInfoPage.gameObject.activeInHierarchy)
        {
            SkillInfoPage.TurnOff();
        }

        if (AwakeInfo.gameObject.activeInHierarchy)
        {
            AwakeInfo.TurnOff(null);
        }

        if (AwakePieceList.gameObject.activeInHierarchy)
        {
            AwakePieceList.OnCloseButtonClicked();
        }

        TurnOff();

        // 總有幾個收不乾淨的就拿來刪掉
        Transform curParent = transform.parent;
        if (curParent != null)
        {
            // Destroy is deferred to the end of the frame, so indexing up to childCount stays
            // valid during the loop.
            for (int index = 0; index < curParent.childCount; ++index)
            {
                Transform curChild = curParent.GetChild(index);

                if (curChild.name.Contains("BlockingUIPanel") || curChild.name.Contains("AnimationUI_Loading"))
                {
                    curChild.gameObject.SetActive(false);
                    Destroy(curChild.gameObject);
                }
            }
        }
    }

    public void SetSearchingSkillID(int skillID, UIObjMainPageTopInfo mainPageTop, UIGroupManager ownerGroup, SkillSlotRebuildInfo rebuildInfo)
    {
        // A null argument logs and returns with no state changed, so TurnOn later takes its own
        // ownerGroup.
        if (ownerGroup == null)
        {
            CommonLogger.Error("[UIAwakeController.SetSearchingSkillID] ownerGroup is null");
            return;
        }

        if (mainPageTop == null)
        {
            CommonLogger.Error("[UIAwakeController.SetSearchingSkillID] mainPageTop is null");
            return;
        }

        _curSkillID = skillID;
        _curRebuildInfo = rebuildInfo;
        _curMainPageTop = mainPageTop;
        _curUIManager = ownerGroup;
        // Switches the owner to its empty group while this screen is shown.
        _curUIManager.Change(ownerGroup.EmptyGroup);
        AwakeVertexList.SetSearchingSkillID(skillID);
    }

    /// <summary>
    /// 開始點亮頂點界面使用的開啟函式<br />
    /// 目前會收集 UI 用來下載 Prefab，並且初始化顯示狀況
    /// </summary>
    /// <param name="ownerGroup"> 由呼叫者給予自己的 UIGrouPManager，UIAwakeController 本身建立後就不會持有 GroupManager 了 </param>
    public void TurnOn(UIGroupManager ownerGroup)
    {
        if (AwakeVertexList == null)
        {
            CommonLogger.Error("[UIAwakeController.AwakeVertexList] AwakeVertexList is null");
            return;
        }

        // Keeps a manager already stored by SetSearchingSkillID.
        if (_curUIManager == null)
        {
            _curUIManager = ownerGroup;
        }

        // Registered by object name; TurnOff removes the record under the same name.
        UIStateRecorder.Instance.Add(new UIStateRecord(gameObject.name, OnTurnOffAllUI));
        BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.UIAwakeController, 50);

        StartCoroutine(StartDownloadIconAtlas());
    }

    private IEnumerator StartDownloadIconAtlas()
    {
        // Each load finishes before the next starts, so the weapon list is ready before the vertex
        // list opens.
        yield return StartCoroutine(UIAtlasLoader.LoadAtlas("UItexture_Kakusei", this));
        yield return StartCoroutine(UIAtlasLoader.LoadAtlas("UIicon_03", this));
        yield return StartCoroutine(UIAwakeWeaponData.LoadList(this));

        Action callback = () =>
        {
            _isStartDetect = false;
            _autoFixTrans = ListPanel.transform;

            StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 0.2f, () =>
            {
                AwakeTop.SetButtonAction(OnReturnButtonClicked, OnCloseButtonClicked);
                AwakeVertexList.OnTurnOn();
                // Cached just before detection starts, so Update sees no change until the panel
                // actually moves.
                _cachePanelX = _autoFixTrans.localPosition.x;
                _isStartDetect = true;
                BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.UIAwakeController);
            }));
        };

        TweenController.SetOnFinishedEvent(callback);
        TweenController.PlayTweeners(true);
    }

    private void TurnOff()
    {
        Action callback = () =>
        {
            UIStateRecorder.Instance.Remove(gameObject.name);

            AwakeVertexList.OnTurnOff();

            gameObject.SetActive(false);
            Destroy(gameObject);

            if (CloseDelegate != null)
            {
                CloseDelegate();
                CloseDelegate = null;
            }
        };

        TweenController.SetOnFinishedEvent(callback);
        TweenController.PlayTweeners(false);
    }

    private void Update()
    {
        if (!_isStartDetect)
        {
            return;
        }

        // Background 隨著背景位移，讓整個背景在左右移動的時候有飄移感
        if (Mathf.Abs(_cachePanelX - _autoFixTrans.localPosition.x) == 0)
        {
            return;
        }

        Rect targetRect = AwakeBackground.uvRect;
        targetRect.x = -(_autoFixTrans.localPosition.x / UVRectDivisor);
        AwakeBackground.uvRect = targetRect;

        // The collider's centre x follows the panel's clip offset, so its hit area stays over the
        // visible list region.
        ListCollider.center = new Vector3(ListPanel.clipOffset.x, ListCollider.center.y, ListCollider.center.z);

        _cachePanelX = _autoFixTrans.localPosition.x;
    }

    private void SkillSlotPageCallback(GameObject downloadedGameObject, List<object> paraObj)
    {
        if (downloadedGameObject == null)
        {
            CommonLogger.Error("[UIAwakeController.SkillSlotPageCallback] downloadedGameObject is null");
            return;
        }

        UIObjSkillSlotPageUnite slotPageUnite = downloadedGameObject.GetComponent<UIObjSkillSlotPageUnite>();
        if (slotPageUnite == null)
        {
            CommonLogger.Error("[UIAwakeController.SkillSlotPageCallback] slotPageUnite is null");
            return;
        }

        if (_curMainPageTop == null)
        {
            CommonLogger.Error("[UIAwakeController.SkillSlotPageCallback] _curMainPageTop is null");
            return;
        }

        // Switches the group to MainPage before the slot page is configured.
        _curUIManager.Change("MainPage");
        
        // 指定極限化的回傳與設定主要 Manager 的部分
        slotPageUnite.CloseDelegate = _curMainPageTop.OnClosePressed;
        // The slot page takes over the group manager and top bar that this screen was given.
        slotPageUnite.SetGroupManagerAndMainPageTop(_curUIManager, _curMainPageTop);

        StartCoroutine(DelayRebuildSlot(slotPageUnite, _curRebuildInfo));
    }

    private IEnumerator DelayRebuildSlot(UIObjSkillSlotPageUnite skillSlotUnite, SkillSlotRebuildInfo rebuildInfo)
    {
        // Waits 0.1 s, then passes this screen's TurnOff to the slot page along with the rebuild
        // info.
        yield return new WaitForSeconds(0.1f);

        skillSlotUnite.ResetSkillSlotState(rebuildInfo, TurnOff);
    }
}
