using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;

/// <summary>
/// Weekly points reward track. It shows every stage icon, marks the stages the player's RaidPoint
/// has reached, and lists the rewards of the stage the player picks.
/// </summary>
public class UIRewardThisWeek : UIObject
{
    // String used
    private const string _cronJobKey = "clearPersonalRP";
    private const string _zero = "0";
    private const string _emptyField = "EmptyField";
    private const string _lineFeed = "\n";
    private const string _comma = "、";
    private const string _itemCount = " x {0}";

    public UILabel WeekRPTitle;
    public UILabel CollectDsc;
    public UILabel CollectDay;
    public UILabel RPIntroButton;
    public UILabel StageRp;
    public UILabel StageRpInfo;
    public UILabel StageRewardName;
    public UILabel StageRewardIntro;
    public UISprite RpSelectIcon;
    public UISprite[] RpIcon;
    public UISlider ProgressBar;
    public GameObject[] RewardTakeObject;
    public GameObject[] RewardSelect;

    // Dictionary of RewardKey to Localize id
    private static Dictionary<string, string> _rewardKeyToLocalizeIDDict = new Dictionary<string, string>()
    {
        { "Money", "277" },
        { "Diamond", "278" },
        { "MemoryFragment", "507"}
    };

    private DateTime _updateTime;
    private List<RpPresentData> _rppresentCareerGroupList;// 獎勵列表
    private string _rewardInfo;
    private int _selectIndex;

    #region callback
    public void OnReturnBtnClicked()
    {
        Manager.Change("ClassMain");
    }

    public void OnRewardIconClicked()
    {
        CurrentPlayer.SendRPCCheckRaidPointReward();
    }
    #endregion

    #region On/Off
    protected override void OnTurnOn()
    {
        Init();

        // getting next clear reward time: the first schedule of _cronJobKey
        CronJobData.DataDict[_cronJobKey][0].GetNextCronTrigger(ref _updateTime);
        TimeSpan diff = _updateTime - DateTime.Now;
        // Days is whole days, truncated, so 2 days 23 hours shows "2".
        CollectDay.text = diff.Days.ToString();

        //localaization
        WeekRPTitle.text = Localization.Get("308");
        CollectDsc.text = Localization.Get("329");
        RPIntroButton.text = Localization.Get("309");

        // This subscription is paired with the removal in OnTurnOff. Without that removal each
        // turn-on adds another handler and OnRpStageSelected runs once per earlier visit.
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked += OnRpStageSelected;
    }

    protected override void OnTurnOff()
    {
        // -1 means no stage is selected. The guard keeps RewardSelect from being indexed with -1.
        if (_selectIndex != -1)
        {
            RewardSelect[_selectIndex].SetActive(false);
        }

        BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked -= OnRpStageSelected;
    }
    #endregion

    // brief: Init Ui
    private void Init()
    {
        // reset reward stage and currnet rp icon,hold num
        _selectIndex = -1;
        RpSelectIcon.gameObject.SetActive(false);

        // reset stage desc
        StageRp.text = string.Empty;
        StageRpInfo.text = string.Empty;
        StageRewardName.text = string.Empty;
        StageRewardIntro.text = string.Empty;

        // Set Progess Bar 
        UIClassHelper.SetProgressBarValue(ProgressBar);

        // update tw list
        UIClassHelper.SetRpPresentCareerGroupList(out _rppresentCareerGroupList, CurrentPlayer);

        // Both loops read _rppresentCareerGroupList, so it must be filled first. RpIcon and
        // RewardTakeObject need at least as many entries as the list.
        SetRewardStageIcon();
        SetRewardTakedStatus();
    }

    // brief: set selected stageindex 
    private void OnRpStageSelected(int stageIndex)
    {
        // set every reward frame unselect
        if (_selectIndex != -1)
        {
            RewardSelect[_selectIndex].SetActive(false);
        }
        // stageIndex must be a valid index into both RewardSelect and _rppresentCareerGroupList.
        RewardSelect[stageIndex].SetActive(true);

        // set select index
        _selectIndex = stageIndex;

        // update currentRp sprite path
        RpSelectIcon.gameObject.SetActive(true);
        RpSelectIcon.spriteName = _rppresentCareerGroupList[stageIndex].RpStageIcon;

        StageRp.text = Localization.Get("628"); //desc
        StageRpInfo.text = " " + BasePlayerInfoMediator<MainUIMediator>.Instance.RaidPoint + "/" + _rppresentCareerGroupList[stageIndex].RpStageParams.ToString();
        StageRewardName.text = Localization.Get(_rppresentCareerGroupList[stageIndex].RpStageName.ToString());

        // find reward name and num
        List<RewardData> rewardData = _rppresentCareerGroupList[stageIndex].RewardList;
        _rewardInfo = string.Empty;

        for (int i = 0; i < rewardData.Count; i++)
        {
            // when reward type is empty that will not show in ui and break
            if (GetRewardName(rewardData[i].RewardKey) == _emptyField)
            {
                break;
            }

            // Even entries get "、" and odd entries get a line feed, so rewards show two per line.
            // For example, A x 1、B x 2, then C x 3、 on the next line. The last entry keeps its
            // separator.
            AppendRewardInfo(GetRewardName(rewardData[i].RewardKey), GetSymbol(i), rewardData[i].RewardNum);
        }

        StageRewardIntro.text = _rewardInfo;
    }

    // append reward info 
    private void AppendRewardInfo(string rewardName,string symbol,int rewardNum)
    {
        // rewardName is joined into the format string and {0} takes rewardNum.
        _rewardInfo += string.Format(rewardName + _itemCount + symbol, rewardNum);

    }

    // brief:Ganneratr line break or Punctuation
    private string GetSymbol(int loopIndex)
    {
        return (loopIndex % 2 != 0) ? _lineFeed : _comma;
    }

    // brief: get reward key item localize text
    private string GetRewardName(string rewardKey)
    {
        if (rewardKey == _zero)
        {
            return _emptyField;
        }

        // Money, Diamond and MemoryFragment use fixed localize ids. Every other key is localized
        // as "N" + key.
        if (_rewardKeyToLocalizeIDDict.ContainsKey(rewardKey))
        {
            return Localization.Get(_rewardKeyToLocalizeIDDict[rewardKey]);
        }

        return Localization.Get("N" + rewardKey);
    }

    // brief: set reward stage icons
    private void SetRewardStageIcon()
    {
        for (int i = 0; i < _rppresentCareerGroupList.Count; i++)
        {
            RpIcon[i].spriteName = _rppresentCareerGroupList[i].RpStageIcon;
        }
    }

    // brief: set current tw taked or not ,and render ui
    private void SetRewardTakedStatus()
    {
        for (int i = 0; i < _rppresentCareerGroupList.Count; i++)
        {
            // get RaidPoint and check Condition
            if (BasePlayerInfoMediator<MainUIMediator>.Instance.RaidPoint >= _rppresentCareerGroupList[i].RpStageParams)
            {
                // reward alreay taked and set greyscal
                RewardTakeObject[i].gameObject.SetActive(true);
                RewardTakeObject[i].GetComponentInChildren<UILabel>().text = Localization.Get("567");
            }
        }
    }
}
