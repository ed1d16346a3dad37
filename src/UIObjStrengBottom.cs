/*
 * Drives the bottom bar of the strengthen and recast screens as a page state machine. _nowPage
 * holds the current StrengFlow step, and each transition updates the buttons through SetPageButton
 * and switches the shown page through Manager.Change, using the matching name in _pagename.
 * OnClickNextPage validates the shared selection on MainUIMediator before advancing. On the
 * strengthen and recast pages it asks for confirmation, then sends the request through
 * ContainerMediator. While the UI is on, ContainerMediator callbacks start a work animation
 * prefab. When that finishes, the flow returns to the success or recast page with the material
 * list cleared.
 */
using Zenlebex.Framework;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Protocol;

public class UIObjStrengBottom : OBDATEC.UIObject
{
    /// <summary>
    /// Member order is relied on: the values index _pagename, and the page handlers step with +1
    /// and -1. For example, StrengMain (2) - 1 is StrengSelectItem (1), and RecastSelectItem (6) +
    /// 1 is RecastingMenu (7).
    /// </summary>
    public enum StrengFlow
    {
        //主頁面
        EnhaneMenu,

        //強化流程
        //選擇道具
        StrengSelectItem,
        //強化主體
        StrengMain,

        //選擇強化用材料
        SelectMaterial,
        /// <summary>
        /// 選擇強化數值
        /// </summary>
        SelectMaterialCount,
        /// <summary>
        /// 強化結果
        /// </summary>
        StrengSuccess,

        //洗練流程
        //選擇道具
        RecastSelectItem,
        /// <summary>
        /// 選擇洗煉用素材
        /// </summary>
        RecastingMenu,

        /// <summary>
        /// 選擇洗兩用素材
        /// </summary>
        RecastSelectMaterial,
    }

    public UILabel NextButtonName;
    public GameObject PageUpButton;
    public GameObject PageDownButton;
    public ItemLevelUpExpInfo ItemLevelUpExpSC;

    public UILabel Title;

    /// <summary>
    /// Work animation instance currently on screen; it is destroyed when the work finishes.
    /// </summary>
    GameObject _work = null;

    /// <summary>
    /// 當前UI頁面
    /// </summary>
    StrengFlow _nowPage = StrengFlow.StrengSelectItem;

    /// <summary>
    /// Page names indexed by StrengFlow value and filled in Start; the length 9 matches the number
    /// of enum members.
    /// </summary>
    string[] _pagename = new string[9];
    /// <summary>
    /// 0 selects the strengthen flow and 1 the recast flow; any other value keeps the current page.
    /// Only the state changes here: it neither refreshes the buttons nor switches the shown page.
    /// </summary>
    public void SetFlow(int flow)
    {
        switch (flow)
        {
            case 0:
                _nowPage = StrengFlow.StrengSelectItem;
                break;
            case 1:
                _nowPage = StrengFlow.RecastSelectItem;
                break;
        }
    }

    /// <summary>
    /// Subscribed to ContainerMediator.EnhaneCallback while this UI is on; the result code is
    /// carried through to the work animation.
    /// </summary>
    public void StrengUpdate(int result)
    {
        StartCoroutine(_StrengUpdateAsync(result));
    }

    /// <summary>
    /// Called by the work animation when it completes, or directly if the prefab failed to load. It
    /// moves to StrengSuccess and clears the chosen materials.
    /// </summary>
    public void OnStrengWorkFinish()
    {
        if(_work != null)
        {
            Singleton<OBDATEC.UIPrefabManager>.Instance.DestroyPrefabObj(_work, false);
        }
        _nowPage = StrengFlow.StrengSuccess;
        BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CleanMaterialItem();
        SetPageButton();
        Manager.Change(_pagename[(int)_nowPage]);
    }

    public void RecastingUpdate()
    {
        // The item-added callback is ignored unless the recast menu is showing.
        if (_nowPage == StrengFlow.RecastingMenu)
            StartCoroutine(_RecastingUpdateAsync());
    }

    /// <summary>
    /// IsRecastLimit, set when leaving RecastSelectItem, decides which message follows this recast.
    /// </summary>
    public void OnRecastWorkFinish()
    {
        if (_work != null)
        {
            Singleton<OBDATEC.UIPrefabManager>.Instance.DestroyPrefabObj(_work, false);
        }
        _nowPage = StrengFlow.RecastingMenu;
        BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CleanMaterialItem();
        SetPageButton();
        Manager.Change(_pagename[(int)_nowPage]);
        if (BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.IsRecastLimit)
        {
            OBDATEC.MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.ArriveRecastMaximum);//洗練成功！目前已達裝備洗練上限
        }
        else
        {
            OBDATEC.MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.RecastUp);
        }
    }
    /// <summary>
    /// 按下返回鍵
    /// </summary>
    public void OnClickPrePage()
    {
        // EnhaneMenu and SelectMaterialCount have no back step here.
        switch(_nowPage)
        {
            case StrengFlow.StrengSelectItem:
            case StrengFlow.RecastSelectItem:
                _nowPage = StrengFlow.EnhaneMenu;
                SetPageButton();
                Manager.Change(_pagename[(int)_nowPage]);
                break;
            case StrengFlow.StrengSuccess:
                BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CleanMaterialItem();
                _nowPage = StrengFlow.StrengSelectItem;
                SetPageButton();
                Manager.Change(_pagename[(int)_nowPage]);
                break;
            case StrengFlow.StrengMain:
            case StrengFlow.SelectMaterial:
            case StrengFlow.RecastingMenu:
            case StrengFlow.RecastSelectMaterial:
            BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CleanMaterialItem();
            // Steps back one member, for example SelectMaterial (3) to StrengMain (2) or
            // RecastSelectMaterial (8) to RecastingMenu (7). Materials are cleared first, so a
            // return visit starts empty.
            _nowPage = _nowPage - 1;
            SetPageButton();
            Manager.Change(_pagename[(int)_nowPage]);
            break;
        }
    }
    /// <summary>
    /// 按下確認鍵
    /// </summary>
    public void OnClickNextPage()
    {
        var selectItem = OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectItem;
        switch (_nowPage)
        {
            case StrengFlow.StrengSelectItem:
                // Advances only for a selected Equip that ContainerMediator reports can still
                // level up; every other case shows a message and stays on the page.
                if (selectItem != null)
                {
                    if (selectItem.SrcType == ItemType.Equip)
                    {
                        if (OBDATEC.BasePlayerInfoMediator<OBDATEC.ContainerMediator>.Instance.CanEquipLevelUp(
                            selectItem as OBDATEC.Protocol.Equip))
                        {
                            _nowPage = _nowPage + 1;
                            SetPageButton();
                            Manager.Change(_pagename[(int)_nowPage]);
                        }
                        else
                        {
                            OBDATEC.MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.CanNotStrengthen);//強化LV未達此裝等上限or不可強化物
                        }
                    }
                    else
                    {
                        OBDATEC.MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.SelectEquip);
                    }
                }
                else
                {
                    OBDATEC.MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.PleaseSelectEquip);
                }
                break;
            case StrengFlow.StrengMain:

                //需要添加的材料
                int materialCount = BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.MaterialItemList.Count;
                // Needs at least one material and enough money. Confirming opens a two-button
                // dialog that calls ExecuteStreng with the user's choice, passing the item's
                // localized name ("N" plus the item ID) as a parameter.
                if (materialCount > 0)
                {
                    if (BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.Money >= BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.StrengNeedMoney)
                    {
                        OBDATEC.Message2ButtonManager.Instance.Init("385", "540", new OBDATEC.OnClickEvt(ExecuteStreng), new object[] { global::Localization.Get("N" + BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectItem.ItemID) });
                    }
                    else
                    {
                        OBDATEC.MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.MoneyNotEnough);
                    }
                }
                else
                {
                    OBDATEC.MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.PleaseSelectMeterial);
                }
                break;
            // Confirming on a material picker returns to the page before it, StrengMain or
            // RecastingMenu.
            case StrengFlow.SelectMaterial:
                case StrengFlow.RecastSelectMaterial:
                _nowPage = _nowPage - 1;
                SetPageButton();
                Manager.Change(_pagename[(int)_nowPage]);
                break;
            case StrengFlow.RecastSelectItem:
                if (selectItem != null)
                {
                    if (selectItem.SrcType == ItemType.Equip)
                    {
                        var equip = (OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectItem as OBDATEC.Protocol.Equip);
                            // Recasting is allowed only while the equip's ReforgeNum is below the
                            // EquipData limit. With a limit of 5, ReforgeNum 3 proceeds with
                            // IsRecastLimit false, 4 proceeds with IsRecastLimit true because this
                            // is the last recast, and 5 is refused.
                            if (equip.ReforgeNum < OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data[equip.ItemID].ReforgeNum)
                            {
                                if (equip.ReforgeNum >= OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data[equip.ItemID].ReforgeNum - 1)
                                {
                                    //提示洗到最後一次了
                                    OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.IsRecastLimit = true;
                                }
                                else
                                {
                                    OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.IsRecastLimit = false;
                                }
                                _nowPage = _nowPage + 1;
                                SetPageButton();
                                Manager.Change(_pagename[(int)_nowPage]);
                            }
                            else
                            {
                                OBDATEC.MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.RecastLimit);//洗練次數已達上限！
                            }
                    }
                    else
                    {
                        OBDATEC.MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.CanNotRecast);
                    }
                }
                else
                {
                    OBDATEC.MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.PleaseSelectEquip);
                }
                break;
            // From the success page, the next button returns to StrengMain to strengthen again.
            case StrengFlow.StrengSuccess:
                _nowPage = StrengFlow.StrengMain;
                SetPageButton();
                Manager.Change(_pagename[(int)_nowPage]);
                break;
            case StrengFlow.RecastingMenu:
                // Recasting uses the same StrengNeedMoney check as strengthening and needs exactly
                // one material.
                if (OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.Money >= OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.StrengNeedMoney)
                {
                    int materialCount1 = BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.MaterialItemList.Count;
                    if (materialCount1 == 1)
                    {
                        OBDATEC.Message2ButtonManager.Instance.Init("386", "541", new OBDATEC.OnClickEvt(ExecuteRecasting), new object[] { global::Localization.Get("N" + BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectItem.ItemID) });
                    }
                    else
                    {
                        OBDATEC.MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.PleaseSelectMeterial);
                    }
                }
                else
                {
                    OBDATEC.MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.MoneyNotEnough);
                }
                break;
        }
    }

    public void OnClickSelectMaterial()
    {
        _nowPage = StrengFlow.SelectMaterial;
        SetPageButton();
        Manager.Change(_pagename[(int)_nowPage]);
    }

    /// <summary>
    /// The count picker is entered and left through this method and OnSelectCountFinish, and always
    /// returns to SelectMaterial.
    /// </summary>
    public void OnSelectCount()
    {
        _nowPage = StrengFlow.SelectMaterialCount;
        SetPageButton();
        Manager.Change(_pagename[(int)_nowPage]);
    }

    public void OnSelectCountFinish()
    {
        _nowPage = StrengFlow.SelectMaterial;
        SetPageButton();
        Manager.Change(_pagename[(int)_nowPage]);
    }

    public void OnClickSelectMaterial2()
    {
        _nowPage = StrengFlow.RecastSelectMaterial;
        SetPageButton();
        Manager.Change(_pagename[(int)_nowPage]);
    }

    /// <summary>
    /// Clears the shared selection and resets the state to the menu without calling Manager.Change;
    /// OnPressClose in the top bar closes the screen right after.
    /// </summary>
    public void OnClear()
    {
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CleanItem();
        _nowPage = StrengFlow.EnhaneMenu;
        SetPageButton();
    }

    /// <summary>
    /// 開啟
    /// </summary>
    protected override void OnTurnOn()
    {
        // These subscriptions are paired with the removals in OnTurnOff; without that, each
        // reopening would add another handler and run the updates more than once.
        OBDATEC.BasePlayerInfoMediator<OBDATEC.ContainerMediator>.Instance.EnhaneCallback += this.StrengUpdate;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.ContainerMediator>.Instance.AddItemCallback += this.RecastingUpdate;
        SetPageButton();
    }
    /// <summary>
    /// 關閉
    /// </summary>
    protected override void OnTurnOff()
    {
        OBDATEC.BasePlayerInfoMediator<OBDATEC.ContainerMediator>.Instance.EnhaneCallback -= this.StrengUpdate;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.ContainerMediator>.Instance.AddItemCallback -= this.RecastingUpdate;
    }
    // Use this for initialization
    void Start () 
    {
        // Indices must match StrengFlow values, since every Manager.Change call looks up the name
        // by (int)_nowPage.
        _pagename[0] = "EnhaneMenu";
        _pagename[1] = "StrengSelectItem";
        _pagename[2] = "StrengMain";
        _pagename[3] = "SelectMaterial";
        _pagename[4] = "SelectMaterialCount";
        _pagename[5] = "StrengSuccess";
        _pagename[6] = "RecastSelectItem";
        _pagename[7] = "RecastingMenu";
        _pagename[8] = "RecastSelectMaterial";
        this.OnStart();
    }


    IEnumerator _StrengUpdateAsync(int result)
    {
        List<object> paraObj = new List<object>();
        paraObj.Add(result);
        // The result is packed into paraObj so the callback can read it back as paraObj[0].
        yield return StartCoroutine(Singleton<OBDATEC.UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, _StrengUpdateAsyncCallback, paraObj, "ResourcesAB/AnimationUI/WorkAnimation", "UI Root", true));
    }

    void _StrengUpdateAsyncCallback(GameObject downloadedGameObject, List<object> paraObj)
    {
        // If the prefab fails to load, the flow finishes at once instead of waiting for an
        // animation that never runs.
        if (downloadedGameObject != null)
        {
            int result = (int)paraObj[0];
            _work = downloadedGameObject;
            _work.GetComponent<WorkScript>().Init(result, OnStrengWorkFinish);
        }
        else
            OnStrengWorkFinish();
    }

    IEnumerator _RecastingUpdateAsync()
    {
        yield return StartCoroutine(Singleton<OBDATEC.UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, _RecastingUpdateAsyncCallback, "ResourcesAB/AnimationUI/WorkAnimation", "UI Root", true));
    }

    void _RecastingUpdateAsyncCallback(GameObject downloadedGameObject, List<object> paraObj)
    {
        _work = downloadedGameObject;
        if (_work != null)
        {
            // Recast work has no result code, so 0 is passed.
            _work.GetComponent<WorkScript>().Init(0, OnRecastWorkFinish);
        }
        else
            OnRecastWorkFinish();
    }

    /// <summary>
    /// Runs as the dialog callback; a false result means the user declined and nothing is sent.
    /// </summary>
    void ExecuteStreng(bool result)
    {
        if (result)
        {
            int materialCount = BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.MaterialItemList.Count;
            int packageIndex = BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectItem.Container.ContainerPos;
            // Materials are sent as position/count pairs: two materials at container positions 3
            // and 7 with counts 2 and 1 give {3, 2, 7, 1}. MaterialCountList must line up with
            // MaterialItemList index by index.
            int[] material = new int[materialCount * 2];

            for (int j = 0; j < materialCount; j++)
            {
                //packageType
                material[j * 2] = BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.MaterialItemList[j].Container.ContainerPos;
                //material
                material[j * 2 + 1] = BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.MaterialCountList[j];
            }

            Equip env = BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectItem as Equip;
            // The level and experience from before strengthening are saved on the mediator before
            // the request goes out.
            BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OrigLevel = env.EnhanceLevel;
            BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OrigExp = env.EnhanceExp;
            BasePlayerInfoMediator<OBDATEC.ContainerMediator>.Instance.SendStrengEquip(packageIndex, material);
            BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnStreng();
        }
    }
    void ExecuteRecasting(bool result)
    {
        if (result)
        {
            // The request holds the equip's container position followed by the single material's
            // position.
            long[] op = new long[2];
            op[0] = BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectItem.Container.ContainerPos;
            op[1] = BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.MaterialItemList[0].Container.ContainerPos;
            BasePlayerInfoMediator<OBDATEC.ContainerMediator>.Instance.SendRecastingEquip(op);
            BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CleanMaterialItem();
        }
    }
    void SetPageButton()
    {
        // EnhaneMenu has no case, so the buttons keep whatever state the previous page left.
        switch (_nowPage)
        {
            //洗練
            case StrengFlow.RecastSelectItem:
                this.PageUpButton.SetActive(true);
                this.PageDownButton.SetActive(true);
                this.NextButtonName.text = Localization.Get("264");
                break;
            //強化
            case StrengFlow.StrengSelectItem:
                this.PageUpButton.SetActive(true);
                this.PageDownButton.SetActive(true);
                this.NextButtonName.text = Localization.Get("256");
                break;
            case StrengFlow.StrengMain:
                this.PageUpButton.SetActive(true);
                this.PageDownButton.SetActive(true);
                this.NextButtonName.text = Localization.Get("256");
                break;
            case StrengFlow.RecastingMenu:
                this.PageUpButton.SetActive(true);
                this.PageDownButton.SetActive(true);
                this.NextButtonName.text = Localization.Get("264");
                break;
            case StrengFlow.SelectMaterial:
                this.PageUpButton.SetActive(true);
                this.PageDownButton.SetActive(true);
                this.NextButtonName.text = Localization.Get("256");
                break;
            case StrengFlow.SelectMaterialCount:
                this.PageUpButton.SetActive(false);
                this.PageDownButton.SetActive(false);
                break;
            // After a success, the next button is shown only while the equip can still be
            // strengthened.
            case StrengFlow.StrengSuccess:
                this.PageUpButton.SetActive(true);
                if (OBDATEC.BasePlayerInfoMediator<OBDATEC.ContainerMediator>.Instance.CanEquipLevelUp(
                    OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectItem as OBDATEC.Protocol.Equip))
                {
                    this.PageDownButton.SetActive(true);
                    this.NextButtonName.text = Localization.Get("298");
                }
                else
                {
                    this.PageDownButton.SetActive(false);
                }
                break;
            case StrengFlow.RecastSelectMaterial:
                this.PageUpButton.SetActive(true);
                this.PageDownButton.SetActive(true);
                this.NextButtonName.text = Localization.Get("127");
                break;
        }
    }
}
