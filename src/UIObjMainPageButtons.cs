/*
 * Main page buttons that move the group manager to sub-pages and load the larger pages as prefabs.
 * The simple buttons only call Change. The bag, skill and awake buttons start an async prefab load
 * whose callback sets up the loaded page. The skill and awake pages are kept in fields until their
 * close delegate clears them, which prevents a second load. The kakin buttons pass their arguments
 * to the main UI mediator as a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;

//for UI设计
public class UIObjMainPageButtons : UIObject
{
    private UIObjSkillSlotPageUnite _slotPageUnite;
    private UIAwakeController _awakeController;
    /// <summary>当前是否正在加载Skill Page</summary>
    private bool _isLoadingSkillPage;

    public UIObjMainPageTopInfo ObjMainPageTopInfo;

    #region button 按键部分
    public void OnEquipPressed()
    {
        Manager.Change("JewelryPage");
    }

    public void OnPlayerInfoPressed()
    {
        Manager.Change("PlayerInfoPage");
    }
    public void OnSkillPressed()
    {
        // No second load starts while one is pending or while a skill page already exists.
        if (_isLoadingSkillPage == false && _slotPageUnite == null)
        {
            _isLoadingSkillPage = true;
            // This blocking panel is turned off in SkillSlotPageCallback, whether or not a page
            // arrives.
            BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.LoadUI, 50);
            StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject, SkillSlotPageCallback,
            _curPrefabPath + "SkillSlotPage"
                 , "UI Root", true));
        }
    }
  

    /// <summary>
    /// 背包事件
    /// </summary>
    public void OnItemInfoPressed()
    {
        // The group changes before the item page has loaded. The blocking panel covers the wait,
        // and the callback lowers it.
        Manager.Change("BagPage");
        ResourceManager.GameObjectCallback callback = delegate(GameObject downloadItem, List<object> listParam)
        {
            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.LoadUI);
            UIObjItemList itemList = downloadItem.AddComponent<UIObjItemList>();
            itemList.ListFilterUIType = FilterUIType.BegPage;  
            itemList.CurFilterClickType = FilterClickType.Single;

            itemList.ListType = ItemFilterType.All;
            itemList.CurPageType = PageType.BegPage;
        };
        BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.LoadUI, 50);
        StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject, callback
            , _curPrefabPath + "BaseItemPage", true));
    }
    /// <summary>
    /// 社群事件
    /// 申请一次玩家好友列表
    /// 
    /// </summary>
    public void OnCommunityInfoPressed()
    {
        Manager.Change("CommunityPage");
        // Both lists are emptied before the request, so they hold only what the server returns
        // next.
        BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.MyFriendList = new ArrayList();
        BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.MyBlcakList = new ArrayList();
        //通知server二合一 并接受server返回
        BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendGetAllFriendList();
    }

    /// <summary>
    /// 卡金商城
    /// </summary>
    public void OnKaKinInfoPressed()
    {
        // The overloads differ only in the list: empty here, [cmd, para] or [machineNum] in the
        // others.
        List<object> list = new List<object>();
        BasePlayerInfoMediator<MainUIMediator>.Instance.OpenKakinPage(list);
    }

    public void OnKaKinInfoPressedWithOnEgg( int cmd, long[] para)
    {
        List<object> list = new List<object>();
        list.Add(cmd);
        list.Add(para);
        BasePlayerInfoMediator<MainUIMediator>.Instance.OpenKakinPage(list);
    }
    

    public void OnKaKinInfoPressed(int machineNum)
    {
        List<object> list = new List<object>();
        list.Add(machineNum);
        BasePlayerInfoMediator<MainUIMediator>.Instance.OpenKakinPage(list);
    }
    #endregion

    //觉醒页面打开
    public void OnAwakePagePressed()
    {
        ResourceManager.GameObjectCallback callback = delegate(GameObject downloadItem, List<object> listParam)
        {
            this._awakeController = downloadItem.GetComponent<UIAwakeController>();
            if (_awakeController == null)
            {
                CommonLogger.Error("[UIObjMainPageButtons.OnAwakePagePressed] AwakeController is null");
                return;
            }
            // The close delegate clears the field, so the next press loads a fresh page.
            _awakeController.CloseDelegate += () =>
            {
                _awakeController = null;
            };
            _awakeController.TurnOn(Manager);
        };
        // An existing awake page is not loaded again, but the manager still moves to the empty
        // group.
        if (_awakeController == null)
        {
            StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject, callback
            , _curPrefabPath + "AwakePage", "UI Root", true));
        }
        Manager.Change(Manager.EmptyGroup);
    }

    /// <summary>技能部分下载回调</summary>
    private void SkillSlotPageCallback(GameObject downloadedGameObject, List<object> paraObj)
    {
        // The flag and the blocking panel are reset before the null check, so a failed load still
        // unblocks the UI and allows another attempt.
        _isLoadingSkillPage = false;
        BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.LoadUI);
        if (downloadedGameObject != null)
        {
            _slotPageUnite = downloadedGameObject.GetComponent<UIObjSkillSlotPageUnite>();
            if (ObjMainPageTopInfo != null)
            {
                // Assignment replaces any earlier handlers. Closing then runs the top bar's close,
                // which closes the manager, and clears the field.
                _slotPageUnite.CloseDelegate = ObjMainPageTopInfo.OnClosePressed;
                _slotPageUnite.CloseDelegate += () => { _slotPageUnite = null; };
                _slotPageUnite.SetGroupManagerAndMainPageTop(this.Manager, ObjMainPageTopInfo);
            }
            else
            {
                CommonLogger.Error("[UIObjMainPageButtons._skillSlotPageCallback] ObjMainPageTopInfo is null. gameObject.name; "
                    + this.gameObject.name);
            }
        }
    }
}


/// <summary>
/// Component with empty Start and Update, so it adds no behavior of its own.
/// </summary>
public class UIObjMainUIEmptyPage : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
