/*
 * Confirm page for reviving or giving up, chosen by MainUIMediator.IsRelife. A revive first spends
 * the item named by the "Revival" constant's Value01. Without that item it checks diamonds against
 * Value02, and without enough diamonds it opens the diamond shop and returns here after the shop
 * closes. The page shares the death countdown and gives up automatically when the countdown runs
 * out.
 */
using UnityEngine;
using OBDATEC.Common;

public class UIObjDieCheck : OBDATEC.UIObject
{

    public UILabel LabelText;
    public UILabel LabelTime;

    //UI物件處理
    public void Yes()
    {
        if (OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.IsRelife)
        {
            if (BaseData<string, Constant>.Data.ContainsKey("Revival"))
            {
                // Owning at least one revival item uses it and closes the page.
                if (OBDATEC.BasePlayerInfoMediator<OBDATEC.ContainerMediator>.Instance.GetItemNum(BaseData<string, Constant>.Data["Revival"].Value01, OBDATEC.ItemFilterType.All) >= 1)
                {
                    OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnItemUsed(BaseData<string, Constant>.Data["Revival"].Value01);
                    Manager.Close();
                }
                else
                {
                    //calling diamond
                    if (OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.Diamond >= BaseData<string, Constant>.Data["Revival"].Value02)
                    {
                        // Enough diamonds still goes through OnItemUsed with the revival item ID.
                        // The click is flagged on DeadMenu, and the spend is tracked with Value04
                        // as text and Value02 as the amount.
                        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnItemUsed(BaseData<string, Constant>.Data["Revival"].Value01);
                        DeadMenu.IsUseRevivalClicked = true;
                        OBDATEC.MetapsController.Instance.AddTrackSpend(OBDATEC.MetapsController.SpendCategory.Service, BaseData<string, Constant>.Data["Revival"].Value04.ToString(), BaseData<string, Constant>.Data["Revival"].Value02);

                    }
                    else
                    {
                        // Not enough diamonds opens the shop, and this page waits for the shop to
                        // close. IsRemainCountDown is set as the shop opens.
                        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OpenDiamondMenu();
                        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnCloseBuyDiamondList += CloseDiamondListAction;
                        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.IsRemainCountDown = true;
                    }

                    // The page closes on the diamond and shop paths here. When an owned item is
                    // used, the page closes in that branch.
                    Manager.Close();
                }

            }
        }
        else
        {
            // Outside revive mode, Yes confirms the give-up.
            GiveUp();
        }
    }

    public void No()
    {
        //回上頁死亡畫面
        Manager.Change("DieMenu");
    }

    /// <summary>
    /// Does nothing without a current player and info; otherwise sends the give-up RPC and closes
    /// the page.
    /// </summary>
    public void GiveUp()
    {
        if (OBDATEC.MainPlayerInfoComponent.Current == null
            || OBDATEC.MainPlayerInfoComponent.Current.Info == null) {
            return;
        }

        var playerInfo = OBDATEC.MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
        playerInfo.SendRPCGiveUp();

        Manager.Close();
    }


    /// <summary>
    /// Binds the labels by child name ("objectInfo02" and "Time") on every turn-on, then writes the
    /// prompt for the current mode.
    /// </summary>
    protected override void OnTurnOn()
    {
        //label顯示的文字處理
        UILabel[] tempLabel = GetComponentsInChildren<UILabel>(true);

        var playerInfo = OBDATEC.MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;

        for (int i = 0; i < tempLabel.Length; i++)
        {
            if (tempLabel[i].name == "objectInfo02")
            {
                LabelText = tempLabel[i];
            }
            else if (tempLabel[i].name == "Time")
            {
                LabelTime = tempLabel[i];
            }
        }
        if (OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.IsRelife)
        {
            if (BaseData<string, Constant>.Data.ContainsKey("Revival"))
            {
                if (OBDATEC.BasePlayerInfoMediator<OBDATEC.ContainerMediator>.Instance.GetItemNum(BaseData<string, Constant>.Data["Revival"].Value01, OBDATEC.ItemFilterType.All) >= 1)
                {
                    // Prompt "300" is filled with the revival item's name key ("N" + item ID) when
                    // one is owned, and with text "278" otherwise.
                    LabelText.text = string.Format(Localization.Get("300"), Localization.Get("N" + BaseData<string, Constant>.Data["Revival"].Value01));
                }
                else
                {
                    LabelText.text = string.Format(Localization.Get("300"), Localization.Get("278"));
                }

                // A positive RebornLimit adds a second line built from text "1120" and the
                // remaining count.
                if (playerInfo.RebornLimit > 0)
                {
                    string limitText = string.Format(Localization.Get("1120"), playerInfo.RebornLimit);
                    LabelText.text = string.Format("{0}\n{1}", LabelText.text, limitText);
                }
            }
        }
        else
        {
            LabelText.text = Localization.Get("306");
        }
    }

    protected override void OnTurnOff()
    {
    }

    // Update is called once per frame
    void Update()
    {
        //自動倒數到放棄的那一方
        if (OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CountDown > 0)
        {

            // Counts down the same value as the death menu, so time spent there carries over here;
            // it gives up once the value drops below 0.
            OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CountDown -= Time.deltaTime;

            if (OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CountDown < 0)
            {
                GiveUp();
            }

            if (LabelTime != null)
            {
                // Rounded to the nearest second, as on the death menu.
                int value = (int)(OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.CountDown + 0.5f);
                LabelTime.text = value.ToString();
            }
        }


    }

    /// <summary>
    /// Runs when the diamond shop closes. It registers a DeadMenu close step that reopens DeadMenu
    /// on the CheckRelife page, then closes DeadMenu so that step runs.
    /// </summary>
    private void CloseDiamondListAction()
    {
        DeadMenu.CloseCallback += () =>
        {
            DeadMenu.Instance.Open();
            Manager.Change("CheckRelife");
        };

        DeadMenu.Close();
        // Unsubscribes itself, so it runs once for each time the shop is opened.
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnCloseBuyDiamondList -= CloseDiamondListAction;
    }
}
