/*
 * Shows progress toward the next weekly RP reward. On turn-on it fetches the current weekly RP
 * reward list and picks the first entry whose start value the player's RP has not reached. It then
 * shows that entry's icon and name, the points held and the points still needed. When no entry is
 * above the player's RP, the icon and name are cleared and the take-all object appears. The info
 * button opens an announcement page built from ButtonSetting; the reward background requests the
 * personal RP rank and opens the weekly reward view.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Common;

/// <summary>
/// This class is attach to the UI Reward Medal
/// </summary>
public class UIRPMedalAll : UIObject
{
    //---------------data controller----------------
    private const string _objectName = "AnnouncementCommonPage";
    /// <summary>
    /// Title key, prefab name, script name and body keys for the announcement page opened by the
    /// info button.
    /// </summary>
    public UIOptionAnnounceButton.ButtonSetting ButtonSetting = new UIOptionAnnounceButton.ButtonSetting("309",
                                                                                                _objectName,
                                                                                                "OptionAnnouncement",
                                                                                                new string[] { "338" });  // RP Medal Intro

    //---------------Widget Update necessary----------------
    public UISprite RewardIcon;
    public UILabel RPTitle;
    public UILabel WeekRP;
    public UILabel NextRewardName;
    public UILabel MyPtLabel;
    public UILabel NeedPtLabel;
    public GameObject TakeAllObject;
    public Collider RPButtonCollider;

    //---------------widget use only-----------------
    private MenuPage _downloadObject;

    public void OnPressInfoButton()
    {
        // A new GameObject hosts the MenuPage at depth 10, which loads the prefab and script named
        // in ButtonSetting and receives the setting itself as its argument.
        GameObject subMenu = new GameObject();
        MenuPage menuPage = subMenu.AddComponent<MenuPage>();
        menuPage.Depth = 10;
        menuPage.ChangeTo(ButtonSetting.PrefabName, ButtonSetting.ScriptName, new object[] { ButtonSetting });
    }

    public void OnPressRewardBK()
    {
        OBDATEC.ClientPlugin.PlayerInfo info = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
        info.SendRPCCurrentRankForBillboardGet(Protocol.BillBoardType.PersonalRP);
        // The reward view gets a state controller built from the billboard group manager and this
        // page's Manager.
        RewardController.TurnOn(RewardModel.RewardUIType.RPWeek, new UIStateController(BillboardEntryPoint.UIGroupManager, null, Manager, null, null));
    }

    protected override void OnTurnOn()
    {
        RewardListParam rewardListParam = new RewardListParam();
        rewardListParam.BillboardType = SystemRewardData.SystemRewardSystemType.RewardRPWeekList;
        rewardListParam.RankType = SystemRewardData.RewardSubType.CurrentRPWeekRank;
        rewardListParam.SubCondition = RewardConditionType.Rank;

        RPTitle.text = Localization.Get("307");

        List<SystemRewardData> rewardList;
        rewardList = RewardModelHelper.GetCurrentRewardList(rewardListParam);

        SetNextRewardName(rewardList);
    }

    protected override void OnTurnOff()
    {
    }

    private void SetNextRewardName(List<SystemRewardData> rewardList)
    {
        for (int i = 0; i < rewardList.Count; i++)
        {
            // The first entry whose start value is above the player's RP is taken, so list order
            // decides which reward counts as next. For example, with 100, 300 and 600 in that
            // order and 350 RP held, 600 is chosen and the labels show 350/600 with 250 needed.
            if (MainUIMediator.Instance.RaidPoint < rewardList[i].RangeStartValue)
            {
                UIAtlasLoader.LoadAtlas(rewardList[i].RewardIconAtlas, RewardIcon, this);
                RewardIcon.spriteName = rewardList[i].RewardIcon;
                WeekRP.text = MainUIMediator.Instance.RaidPoint + "/" + rewardList[i].RangeStartValue;
                MyPtLabel.text = string.Format("{0} pt", MainUIMediator.Instance.RaidPoint);
                int neededPoints = (int)rewardList[i].RangeStartValue - MainUIMediator.Instance.RaidPoint;
                NeedPtLabel.text = string.Format("{0} {1}", Localization.Get("823"), neededPoints);
                NextRewardName.text = GetRewardName(rewardList[i]);
                UIUtility.ObjectSetActive(NextRewardName.gameObject, true);
                // The reward button is enabled only on this path; the all-reached path leaves it
                // as it was.
                RPButtonCollider.enabled = true;
                UIUtility.ObjectSetActive(TakeAllObject, false);
                return;
            }
        }

        // Reached when the RP is at or above every start value, or when the list is empty.
        RewardIcon.spriteName = string.Empty;
        WeekRP.text = MainUIMediator.Instance.RaidPoint.ToString();
        UIUtility.ObjectSetActive(TakeAllObject, true);
        UIUtility.ObjectSetActive(NextRewardName.gameObject, false);
        NextRewardName.text = string.Empty;
    }

    private string GetRewardName(SystemRewardData reward)
    {
        string rewardNameString = string.Empty;

        List<MissionReward.Reward> itemRewardList;
        List<MissionReward.Reward> assetRewardList;
        // The reward is split into item and asset lists, which GetRewardContent turns into the
        // displayed name.
        RewardModelHelper.SetMissionRewardList(reward, out itemRewardList, out assetRewardList);

        rewardNameString = RewardModelHelper.GetRewardContent(reward, itemRewardList, assetRewardList);

        return rewardNameString;
    }
}
