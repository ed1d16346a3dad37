/*
 * Fills the class info bar on the class main page and handles leaving the class. On turn-on it
 * subscribes to mediator events for RP, rank and leave results, shows the decoded class name, RP
 * and member count, and requests the current rank and total RP from the server. Leaving goes
 * through a confirm dialog and then a blocking panel, which stays up until the leave result
 * arrives.
 */
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;
using Protocol;

/// <summary>
/// This class is attach to ClassInfo GameObject in ClassMain UI
/// </summary>
public class UIRPClassInfoBar : UIObject
{
    //---------------Widget Text Key-------------
    private const string _notJoinClass = "NotJoinClass";
    private const float _introduceTweenDuration = 0.2f;
    /// <summary>
    /// Shown as the cap in the member count, so for example 12 members print 12/30.
    /// </summary>
    private const int _guildMaxMember = 30;

    //-----------Total Object For UI Widget--------------
    public UILabel GuildTitle;
    public UILabel GuildRPNum;
    public UILabel GuildMemberNum;
    public UILabel GuildLevel;
    public UILabel ClassMemberCount;
    public UISprite GuildLevelSprite;

    private GuildData _guildData;

    /// <summary>
    /// Leave Guild Btn Down
    /// </summary>
    public void OnPressLeaveClass()
    {
        // A leader with other members gets a message to hand over the leadership first; a leader
        // alone, or any other member, gets the leave confirmation.
        if (UIClassHelper.IsCurrentPlayerGuildPositionMatchValue(_guildData, CurrentPlayer.PlayerName, ((int)global::Protocol.GuildPosition.Leader).ToString())
            && _guildData.MemberDict.Count > 1)
        {
            MessageManager.Instance.SendMessage(SystemMessageType.TransferLeaderToOneBeforeLeaveClass);
        }
        else
        {
            Message2ButtonManager.Instance.Init("350", string.Empty, OnLeaveClassResult, string.Empty);
        }
    }


    protected override void OnTurnOn()
    {
        MainUIMediator.Instance.OnTodayRPUpdate += OnRaidPointUpdate;
        MainUIMediator.Instance.OnTodayRankUpdate += OnTodayRankUpdate;
        MainUIMediator.Instance.OnGuildLeaveEvent += OnGuildLeave;
        Init();
    }

    protected override void OnTurnOff()
    {
        MainUIMediator.Instance.OnTodayRPUpdate -= OnRaidPointUpdate;
        MainUIMediator.Instance.OnTodayRankUpdate -= OnTodayRankUpdate;
        MainUIMediator.Instance.OnGuildLeaveEvent -= OnGuildLeave;

        base.OnTurnOff();
    }

    /// <summary>
    /// A player in no class is shown the class page's NotJoinClass group instead, once this
    /// group is up.
    /// </summary>
    public override void OnTweenerForwardFinished()
    {
        if (string.IsNullOrEmpty(CurrentPlayer.GuildName))
        {
            Manager.Change(_notJoinClass);
        }
    }

    private void OnLeaveClassResult(bool value)
    {
        if (value)
        {
            // The panel blocks input until OnGuildLeave turns it off.
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
            CurrentPlayer.SendRPCGuildLeave();
        }
    }

    private void OnGuildLeave(int result)
    {
        if (result == (int)global::Protocol.GuildLeaveAck.Success && CommunityMenu.Instance != null)
        {
            // On success, the community menu (once loaded) switches to the Friend page.
            CommunityMenu.Instance.Open((int)CommunityMenu.GroupPage.Friend, string.Empty);
        }

        // Turned off on every result, not only on success, so a failed leave does not leave the
        // screen blocked.
        Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
    }

    private void OnTodayRankUpdate(int todayRank)
    {
        // A rank of -1 sets the text to --. Ranks up to 3 show only the sprite and higher ranks
        // only the number: 2 shows the sprite and 7 shows 7. Since -1 is also at most 3, it shows
        // the sprite and hides the -- text.
        GuildLevel.text = todayRank == -1 ? "--" : todayRank.ToString();
        GuildLevel.gameObject.SetActive(todayRank > 3);
        GuildLevelSprite.gameObject.SetActive(todayRank <= 3);
        UIClassHelper.SetRankIcon(todayRank, GuildLevelSprite);
    }

    private void OnRaidPointUpdate(int raidPoint)
    {
        GuildRPNum.text = raidPoint.ToString();
    }

    private void Init()
    {
        _guildData = Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
        // These requests ask for the rank and total RP; the labels set below show the decoded
        // values until update events overwrite them.
        CurrentPlayer.SendRPCGetValue("PlayerGuildRank");
        CurrentPlayer.SendRPCGuildGetTotalRP();

        ClassMemberCount.text = Localization.Get("330");
        GuildTitle.text = _guildData.GuildName;
        GuildRPNum.text = _guildData.TotalRP.ToString();
        GuildMemberNum.text = string.Empty;
        GuildMemberNum.text = _guildData.MemberDict.Count.ToString() + "/" + _guildMaxMember.ToString();
    }
}
