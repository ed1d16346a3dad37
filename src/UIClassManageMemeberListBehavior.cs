/*
 * One row in the management list, shown either as a pending applier or as a guild member. Init
 * tells the two apart by whether the data has a "guild_pos" key. It fills the labels and points
 * the row's tween at the matching submenu. Applier rows confirm permit or refuse in a dialog, send
 * the reply RPC, and raise OnGuildApplierReplied so the list drops the row. Member rows confirm
 * kicks and rank changes in the same way. Rank toggles are indexed by rank value, and a cancelled
 * dialog restores the previous toggle. Two statics carry state between the list page and every
 * cell: the change-rank authority and the last confirmed rank.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Protocol;
using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;

public class UIClassManageMemeberListBehavior : InfiniteItemBehavior
{
    #region Field

    //Init
    public GameObject NewMember;
    public GameObject MemberSubMenu;
    public GameObject ApplierSubMenu;
    public UILabel MemberName;
    public UILabel MemberLevel;
    public UILabel MemberRank;
    public UILabel MemberOnline;
    public UILabel MemberReroute;
    public UISprite MemberCareer;
    public UIPlayTween CellPlayTween;
    /// <summary>
    /// Indexed directly by rank value (MemberRank, AdvanceMemberRank, LeaderRank), so its length
    /// must exceed the largest rank value.
    /// </summary>
    public UIToggle[] Toggle;
    /// <summary>
    /// One static shared by all cells; the member list sets it before building the table.
    /// </summary>
    private static bool _isHaveAuthority;
    /// <summary>
    /// Set only when a rank change is confirmed; the member list reads it on each member-data
    /// update to detect a change to leader.
    /// </summary>
    private static int _lastChangedPositionValue = 0;


    //Local
    private int _targetToggleValue;
    private int _previosToggleValue;
    private int _memberRank;
    private int _online;
    private int _mapSerial;
    private int _career;
    private int _roleLevel;
    private string _playerName;
    private long _lastQuit;
    private long _joinTime;
    private Dictionary<string, object> _memberData;

    //Property
    public static int LastChangedPositionValue { get { return _lastChangedPositionValue; } }
    private PlayerInfo CurrentPlayer { get { return MainPlayerInfoComponent.Current.Info as PlayerInfo; } }

    #endregion


    public static void SetChangeRankAuthority(bool value)
    {
        _isHaveAuthority = value;
    }

    public override void Init(object data)
    {

        _memberData = (Dictionary<string, object>)data;
        // Plays the tween backward so a submenu left open by this cell's previous data is
        // collapsed before the row is reused.
        if (CellPlayTween.tweenTarget.activeInHierarchy) { CellPlayTween.Play(false); }

        MemberSubMenu.SetActive(false);
        // A y scale of 0 puts each submenu in its collapsed state until the tween expands it.
        MemberSubMenu.transform.localScale = new UnityEngine.Vector3(1, 0, 1);

        ApplierSubMenu.SetActive(false);
        ApplierSubMenu.transform.localScale = new UnityEngine.Vector3(1, 0, 1);
           
        // Only member entries carry guild_pos; applier entries from the applier list lack it.
        bool IsMemberList = _memberData.ContainsKey("guild_pos");
        if (IsMemberList)
        {
            CellPlayTween.tweenTarget = MemberSubMenu;
            SetMemberCell();
        }

        else
        {
            CellPlayTween.tweenTarget = ApplierSubMenu;
            SetApplierCell();
        }
    }

    public void SendApplierPermit()
    {
        Message2ButtonManager.Instance.Init("SYS000430", "972", new OnClickEvt(OnApplierPermitResult), string.Empty);
    }

    public void SendApplierCancel()
    {
        Message2ButtonManager.Instance.Init("SYS000431", "973", new OnClickEvt(OnApplierRefuseResult), string.Empty);
    }

    public void OnKickOutClicked()
    {
        // A confirmed kick goes through OnChangeJoinSettingResult, which sends the kick-out RPC
        // for this row's player.
        Message2ButtonManager.Instance.Init("359", "969", new OnClickEvt(OnChangeJoinSettingResult), _playerName);
    }

    public void ToggleValueChangeMember()
    {
        ChangeCurrentToggleState(UIClassHelper.MemberRank);
    }

    public void ToggleValueChangeSubLeader()
    {
        ChangeCurrentToggleState(UIClassHelper.AdvanceMemberRank);
    }

    public void ToggleValueChangeLeader()
    {      
        ChangeCurrentToggleState(UIClassHelper.LeaderRank);
    }

    private void ChangeCurrentToggleState(int index)
    {
        if (Toggle[index] == null)
        {
            CommonLogger.Error("[UIClassManageMemeberListBehavior.CheckCurrentToggleState] Toggle Index [" + index + "] is null");
            return;
        }

        // Toggles fire on both checking and unchecking; ignoring unchecks and the current rank
        // means only a newly chosen rank opens the dialog.
        if (!Toggle[index].value || index == _previosToggleValue)
        {
            return;
        }

        _targetToggleValue = index;

        // GetRankChangeContent returns an empty key for an index that is not one of the three
        // ranks.
        Message2ButtonManager.Instance.Init(GetRankChangeContent(index), "971", new OnClickEvt(OnChangeGuildRankResult), _playerName);
    }

    private void OnApplierPermitResult(bool value)
    {
        if (value)
        {
            CurrentPlayer.SendRPCGuildReplyApply(1, _playerName);
            // Raising the event lets the member list remove this applier's row locally right after
            // the reply is sent.
            MainUIMediator.Instance.OnGuildApplierReplied.Invoke(_playerName);
        }
    }

    private void OnApplierRefuseResult(bool value)
    {
        if (value)
        {
            // Reply code 0 refuses; the permit path sends 1.
            CurrentPlayer.SendRPCGuildReplyApply(0, _playerName);
            MainUIMediator.Instance.OnGuildApplierReplied.Invoke(_playerName);
        }

    }

    private void OnChangeJoinSettingResult(bool value)
    {
        if (value) { CurrentPlayer.SendRPCGuildKickOut(_playerName); }
    }

    private void OnChangeGuildRankResult(bool value)
    {
        if (value)
        {
            CurrentPlayer.SendRPCGuildSetPosition(_targetToggleValue, _playerName);
            _previosToggleValue = _targetToggleValue;
            // Recording the rank in the static lets UIClassManageMemberList notice a transfer of
            // leadership.
            _lastChangedPositionValue = _targetToggleValue;
        }
        else
        {
            // Cancel undoes the click: from rank 0 to 1, Toggle[0] is checked again and Toggle[1]
            // unchecked, and the re-check opens no dialog because 0 equals _previosToggleValue.
            Toggle[_previosToggleValue].value = true;
            Toggle[_targetToggleValue].value = false;
        }
    }

    private void SetApplierCell()
    {
        _career = (int)_memberData["role_career"];
        _roleLevel = (int)_memberData["role_level"];
        _playerName = (string)_memberData["role_name"];

        // Applier rows reuse the online label for a fixed text and hide the rank, location and
        // new-member icon.
        MemberOnline.text = Localization.Get("341");

        MemberName.text = _playerName;
        MemberLevel.text = _roleLevel.ToString();

        NewMember.SetActive(false);
        MemberRank.gameObject.SetActive(false);
        MemberReroute.gameObject.SetActive(false);
        // The applier submenu can always expand, whatever the rank-change authority.
        CellPlayTween.enabled = true;

        UIClassHelper.SetCareerSprite(MemberCareer, _career);
    }

    private void SetMemberCell()
    {
        _memberRank = (int)_memberData["guild_pos"];
        _online = (int)_memberData["is_online"];
        _mapSerial = (int)_memberData["map_serial"];
        // last_quit and guild_join_time must be boxed as long; a boxed int would fail the cast.
        _lastQuit = (long)_memberData["last_quit"];
        _joinTime = (long)_memberData["guild_join_time"];
        _career = (int)_memberData["role_career"];
        _roleLevel = (int)_memberData["role_level"];
        _playerName = (string)_memberData["role_name"];

        MemberName.text = _playerName;
        MemberLevel.text = _roleLevel.ToString();

        UIClassHelper.SetCareerSprite(MemberCareer, _career);
        UIClassHelper.SetMemberRank(MemberRank, _memberRank);
        UIClassHelper.SetLoginStatus(new LoginParams(_online, _mapSerial, _lastQuit), MemberReroute, MemberOnline);
        SetNewMemberIconStatus(_joinTime);
        SetCellSubMenuStatus();
        SetToggleGroup();
        SetToggleValueByRank(_memberRank);
    }

    private void SetNewMemberIconStatus(long joinTime)
    {
        // joinTime is read as a DateTime binary value; ts.Days counts whole days, so the icon
        // stays until the day count exceeds OneWeek.
        TimeSpan ts = DateTime.Now - DateTime.FromBinary(joinTime);
        NewMember.SetActive(ts.Days > UIClassHelper.OneWeek ? false : true);
    }

    private void SetCellSubMenuStatus()
    {
        // With authority, the submenu is blocked only on the leader's row and on the player's own
        // row; without authority it never expands.
        if (_isHaveAuthority)
        {
            if (_memberRank == UIClassHelper.LeaderRank) { CellPlayTween.enabled = false; }  //跳過會長檢查
            else if(_playerName == CurrentPlayer.PlayerName){ CellPlayTween.enabled = false; }  //跳過自身檢查
            else { CellPlayTween.enabled = true; }

        }
        else
        {
            CellPlayTween.enabled = false;
        }

    }

    private void SetToggleGroup()
    {
        for (int i = 0; i < Toggle.Length; i++)
        {
            if (Toggle[i] != null)
            {
                // ItemDataIndex + 1 gives each row its own radio group, and never group 0, which
                // NGUI treats as no group.
                Toggle[i].group = ItemDataIndex + 1;
            }
        }
    }

    private void SetToggleValueByRank(int memberRank)
    {
        // All toggles are cleared first so only the member's rank stays checked.
        for (int i = 0; i < Toggle.Length; i++)
        {    
            Toggle[i].value = false;        
        }

        // _previosToggleValue is set before the toggle is checked, so the onChange that the check
        // fires returns early in ChangeCurrentToggleState.
        _previosToggleValue = memberRank;
        Toggle[memberRank].value = true;
    }

    private string GetRankChangeContent(int type)
    {
        switch (type)
        {
            case UIClassHelper.MemberRank:
                return "358";
            case UIClassHelper.AdvanceMemberRank:
                return "357";
            case UIClassHelper.LeaderRank:
                return "356";
            default:
                return string.Empty;
        }
    }

}
