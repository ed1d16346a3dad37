/*
 * Runs a two-page recasting wizard: one page to pick an item, then the recasting page, with the
 * Previous, Next and OK buttons switched to match the current page. Moving forward needs a
 * selected item of type Equip, and a system message is shown otherwise. Finish checks the player's
 * state and sends a recast request. Page moves call SetPageButton before Manager.Change, which
 * gets the page name stored at the enum's index in _pagename. OnClear returns to the first page
 * and zeroes the probability-stone count kept on MainUIMediator.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

public class UIObjRecastingBottom : OBDATEC.UIObject
{
    /// <summary>
    /// The numeric values are used as indexes into _pagename, so their order must match the names
    /// assigned in Start.
    /// </summary>
    public enum RecastingFlow
    {
        SelectItem = 0,
        RecastingMenu,
    }

    public GameObject PrePageButton;
    public GameObject NextPageButton;
    public GameObject OkButton;
	
	private RecastingFlow _nowPage = RecastingFlow.SelectItem;
    /// <summary>
    /// Start fills entries 0 and 1, which line up with SelectItem and RecastingMenu.
    /// </summary>
    private string[] _pagename = new string[3];

    // ** method

    public void OnClickPrePage()
    {
        switch(_nowPage)
        {
            case RecastingFlow.RecastingMenu:
                {
                    // Decrementing the enum moves from RecastingMenu (1) to SelectItem (0), so
                    // Manager.Change receives "SelectItem".
                    _nowPage--;
                    SetPageButton();
                    Manager.Change(_pagename[(int)_nowPage]);
                }
              break;
        }
    }

    public void OnClickNextPage()
    {
        switch(_nowPage)
        {
            case RecastingFlow.SelectItem:
                {
                    // The selection lives on the shared MainUIMediator, and null means nothing has
                    // been picked yet.
                    var selectItem = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem;

                    if(selectItem != null)
                    {
                        if(selectItem.SrcType == ItemType.Equip)
                        {
                            // Only the SelectItem case moves forward, from 0 to 1, and then
                            // switches to the "RecastingMenu" page.
                            _nowPage++;
                            SetPageButton();
                            Manager.Change(_pagename[(int)_nowPage]);
                        }
                        else
                        {
                            MessageManager.Instance.SendMessage(SystemMessageType.CanNotRecast);
                        }             
                    }
                    else
                    {
                        MessageManager.Instance.SendMessage(SystemMessageType.PleaseSelectEquip);
                    }
                }
              break;
        }
    }
    
    public void OnClear()
    {
        _nowPage = RecastingFlow.SelectItem;
        // Clearing the stone count here stops stones chosen on the recasting page from carrying
        // over to the next time the window opens.
        BasePlayerInfoMediator<MainUIMediator>.Instance.ProbStone = 0;
        SetPageButton();
    }

    public void OnClickFinish()
    {
        // Checks run in order: money, then the item's reforge limit, then materials. The first
        // failure shows its message, and a request is sent only when all three pass.
        switch(_nowPage)
        {
            case RecastingFlow.RecastingMenu:
                {
                    if(BasePlayerInfoMediator<MainUIMediator>.Instance.Money >= BasePlayerInfoMediator<MainUIMediator>.Instance.StrengNeedMoney)
                    {
                        Equip equip = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem as Equip;
                        // The next reforge step is keyed by ReforgeNum + 1. For example, an equip
                        // reforged twice reads ReforgeData row 3 for the material ID and the count
                        // required.
                        int reforgeLevel = equip.ReforgeNum + 1;

                        // If the item is already at the cap from EquipData, the material lookup is
                        // skipped, so a capped item gets the maximum message even when materials
                        // are short.
                        if(equip.ReforgeNum >= BaseData<int, EquipData>.Data[equip.ItemID].ReforgeNum || BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(BaseData<int, ReforgeData>.Data[reforgeLevel].ItemID, ItemFilterType.Material) >= BaseData<int, ReforgeData>.Data[reforgeLevel].ItemNum)
                        {
                            if(equip.ReforgeNum < BaseData<int, EquipData>.Data[equip.ItemID].ReforgeNum)
                            {
                                // Payload layout: index 0 is the item's container slot and index 1
                                // is the number of probability stones chosen.
                                long[] reforge = new long[2];
                                reforge[0] = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem.Container.ContainerPos;
                                reforge[1] = BasePlayerInfoMediator<MainUIMediator>.Instance.ProbStone;
                                BasePlayerInfoMediator<ContainerMediator>.Instance.SendRecastingEquip(reforge);
                            }
                            else
                            {
                                MessageManager.Instance.SendMessage(SystemMessageType.ArriveRecastMaximum); 
                            }
                        }
                        else
                        {
                            MessageManager.Instance.SendMessage(SystemMessageType.MeterialNotenough);
                        }
                    }
                    else
                    {
                        MessageManager.Instance.SendMessage(SystemMessageType.MoneyNotEnough); 
                    }
                }
              break;
        }
    }

    protected override void OnTurnOn()
    {
    }

    protected override void OnTurnOff()
    {
    }

    // ** private calculation

    private void Start()
    {
        // These strings are the page names given to Manager.Change, and their order follows
        // RecastingFlow.
        _pagename[0] = "SelectItem";
        _pagename[1] = "RecastingMenu";
        // The buttons are set for the starting page before the base class's OnStart hook runs.
        SetPageButton();
        OnStart();
    }

    /// <summary>
    /// On the first page only Next is visible. On the recasting page, Previous and OK are visible
    /// and Next is hidden.
    /// </summary>
    private void SetPageButton()
    {
        switch(_nowPage)
        {
            case RecastingFlow.SelectItem:
                {
                    PrePageButton.SetActive(false);
                    NextPageButton.SetActive(true);
                    OkButton.SetActive(false);
                }
              break;
            case RecastingFlow.RecastingMenu:
                {
                    PrePageButton.SetActive(true);
                    NextPageButton.SetActive(false);
                    OkButton.SetActive(true);
                }
              break;
        }
    }
}
