/*
 * Shows the class ranking billboard. On turn-on it prints the time left until the next scheduled
 * update, subscribes to billboard updates and requests the class RP billboard from the server. The
 * reply is a dictionary whose content entry holds an encoded list of class rows. The player's own
 * class is looked up in that list by name to fill the header row, and all rows are copied into an
 * ArrayList for the infinite list populator. The subscription is dropped on turn-off.
 */
using System.Collections;
using OBDATEC;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using System;
using UnityEngine;

/// <summary>
/// This class is attach to BillBoard GameObject in Class Rank Page (UIClassRankPage.prefab)
/// </summary>
public class UIClassRankPage : UIObject
{
    /// <summary>
    /// Key in the reply dictionary that holds the encoded row list.
    /// </summary>
    private const string _content = "content";

    /// <summary>
    /// Key into the cron schedule table for the billboard's update times.
    /// </summary>
    private const string _cronJobKey = "billboard";


    public InfiniteListPopulator ItemPopulator;
    public UILabel PlayerClassName;
    public UILabel PlayerClassRankLabel;
    public UISprite PlayerClassRankIcon;
    public UILabel PlayerClassStatusLabel;
    public UISprite PlayerClassStatusIcon;
    public UILabel PlayerClassRainPoint;
    public UILabel RefreshLabel;
    public UILabel TimeUpdateLabel;


    private Protocol.GuildData _guildData;
    private ArrayList _billboardList;
    private DateTime _nextUpdateTime;

    private List<Dictionary<string, object>> _guildBillboardList;
    private Dictionary<string, object> _guildBillboardDataDict;


    private int _playerClassRank;
    private int _playerClassStatus;
    private int _playerRainPoint;

    /// <summary>
    /// Set while scanning rows; false after the scan means the own class is not ranked, and the
    /// header falls back to the class's total RP.
    /// </summary>
    private bool _isSelfGuildExistList = false;


    protected override void OnTurnOn()
    {
        // Both lists are created once and reused across openings; Refresh clears the ArrayList
        // before refilling it.
        if (_guildBillboardList == null)
        {
            _guildBillboardList = new List<Dictionary<string, object>>();
        }

        if (_billboardList == null)
        {
            _billboardList = new ArrayList();
        }
        SetNextUpdateTime();
        MainUIMediator.Instance.OnBillboardListUpdate += OnBillboardListUpdate;
        CurrentPlayer.SendRPCGetBillboardData(Protocol.BillBoardType.BillboardGuildRP);
        base.OnTurnOn();
    }

    protected override void OnTurnOff()
    {
        MainUIMediator.Instance.OnBillboardListUpdate -= OnBillboardListUpdate;

        base.OnTurnOff();
    }

    // Setting Info Display about Update Schedule
    private void SetNextUpdateTime()
    {
        RefreshLabel.text = Localization.Get("340");

        // Only whole days and hours are shown. For example, 1 day 3 h 50 min prints 1 and 3, and
        // the minutes are dropped. The update is the next run of the first schedule of _cronJobKey.
        OBDATEC.Common.CronJobData.DataDict[_cronJobKey][0].GetNextCronTrigger(ref _nextUpdateTime);
        // The remaining time is measured from the local clock at turn-on and does not change while
        // the page stays open.
        TimeSpan timeSpan = _nextUpdateTime - DateTime.Now;
        TimeUpdateLabel.text = Localization.Get("473") + timeSpan.Days.ToString() + Localization.Get("474") + timeSpan.Hours.ToString() + Localization.Get("475");
    }

    //--------------------data controller---------------
    private void OnBillboardListUpdate(string guildBillboardList)
    {
        _guildBillboardDataDict = OBDATEC.Protocol.NormalDictCodec.Decode(guildBillboardList);
        // The content entry is itself an encoded string, so it is decoded a second time into the
        // row list.
        _guildBillboardList = OBDATEC.Protocol.ListOfDictCodec.Decode((string)_guildBillboardDataDict[_content]);
        SetSelfGuildData();
        Refresh();
    }

    private void SetSelfGuildData()
    {
        // The header is blanked first, so a player with no class name is left with an empty header
        // row.
        SetPlayerRankCellEmpty();

        if (!string.IsNullOrEmpty((MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo).GuildName))
        {
            _guildData = Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);

            // Check if Self Guild Name Exist in the List
            _isSelfGuildExistList = false;

            PlayerClassName.text = _guildData.GuildName;
            for (int i = 0; i < _guildBillboardList.Count; i++)
            {
                // Rows are matched by class name; the first match wins and ends the scan.
                if ((string)_guildBillboardList[i]["guild_name"] == _guildData.GuildName)
                {
                    _isSelfGuildExistList = true;


                    _playerClassRank = (int)_guildBillboardList[i]["thisrank"];
                    _playerClassStatus = (int)_guildBillboardList[i]["rank_status"];
                    _playerRainPoint = (int)_guildBillboardList[i]["guild_rp"];

                    PlayerClassRainPoint.text = _playerRainPoint.ToString();
                    // Rank 0 shows no number and no rank icon; any other rank is shown as its
                    // absolute value, so for example -5 prints 5.
                    PlayerClassRankLabel.text = _playerClassRank != 0 ? Math.Abs(_playerClassRank).ToString() : string.Empty;
                    PlayerClassStatusLabel.text = UIClassHelper.GetStatusText(_playerClassStatus);
                    PlayerClassRankIcon.gameObject.SetActive(_playerClassRank != 0);

                    PlayerClassStatusIcon.gameObject.SetActive(true);

                    UIClassHelper.SetRankIcon(_playerClassRank, PlayerClassRankIcon);
                    UIClassHelper.SetStatusIcon(_playerClassStatus, PlayerClassStatusIcon, PlayerClassStatusLabel);
                    break;
                }
            }

            if (!_isSelfGuildExistList)
            {
                PlayerClassRankIcon.gameObject.SetActive(false);
                PlayerClassRainPoint.text = _guildData.TotalRP.ToString();
                // An unranked class shows its total RP from the class data and a dashed rank.
                PlayerClassRankLabel.text = " ---";
            }
        }
    }

    private void SetPlayerRankCellEmpty()
    {
        PlayerClassName.text = string.Empty;
        PlayerClassRankLabel.text = string.Empty;
        PlayerClassStatusLabel.text = string.Empty;
        PlayerClassRainPoint.text = string.Empty;
        PlayerClassRankIcon.gameObject.SetActive(false);
        PlayerClassStatusIcon.gameObject.SetActive(false);
    }
    //--------------------data controller---------------

    private void Refresh()
    {
        if (ItemPopulator == null)
        {
            CommonLogger.Error("[UIClassRankPage.Refresh] ItemPopulator Is Null");
            return;
        }

        if (_guildBillboardList == null)
        {
            CommonLogger.Error("[UIClassRankPage.Refresh] GuildBillboardList Is Null");
            return;
        }

        // Rows are copied into the reused ArrayList, which is cleared first so no rows from the
        // last update remain.
        _billboardList.Clear();
        for (int i = 0; i < _guildBillboardList.Count; i++)
        {
            _billboardList.Add(_guildBillboardList[i]);
        }

        ItemPopulator.InitTableView(_billboardList);
    }
}
