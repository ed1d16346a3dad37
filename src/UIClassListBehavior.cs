/*
 * Shows one guild in the join list and sends the player's join request for it. Init reads the
 * guild's name, remark, member count, system flag and join setting from a dictionary, fills the
 * labels, and hides the join button when the player is already in that guild. A click runs two
 * checks in turn: is the guild full, and is the player already in a guild. Each failed check shows
 * its own system message. When both pass, the apply RPC is sent, and the button is hidden only for
 * auto-join guilds.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Framework;
using Protocol;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

public class UIClassListBehavior : InfiniteItemBehavior
{
    public UIButton JoinButton;
    public UILabel GuildNameLabel;
    public UILabel GuildDescription;
    public UILabel GuildMemberCountLabel;
    public UILabel GuildMemberCountTitle;
    public UILabel ApplicationLabel;

    private Dictionary<string, object> _guildDict;
    private PlayerInfo _currentPlayer;
    private string _guildName;
    private string _guildRemark;
    private int _systemGuild;
    private int _joinSetting;
    private int _memberCount;
    /// <summary>
    /// The member cap is fixed here and is not read from the row data, so IsGuildFull always
    /// compares against 30.
    /// </summary>
    private int _guildMaxMember = 30;

    /// <summary>
    /// data must be a Dictionary with member_num, system_guild and join_set boxed as int and
    /// guild_name and guild_remark as string; a missing key or another boxed type throws.
    /// </summary>
    public override void Init(object data)
    {
        _currentPlayer = (MainPlayerInfoComponent.Current.Info as PlayerInfo);
        _guildDict = (Dictionary<string, object>)data;
        _memberCount = (int)_guildDict["member_num"];
        _guildName = (string)_guildDict["guild_name"];
        _systemGuild = (int)_guildDict["system_guild"];
        _joinSetting = (int)_guildDict["join_set"];
        _guildRemark = (string)_guildDict["guild_remark"];

        GuildNameLabel.text = _guildName;
        GuildDescription.text = _guildRemark;
        GuildMemberCountLabel.text = _memberCount.ToString();
        GuildMemberCountTitle.text = Localization.Get("330");
        GuildNameLabel.color = Color.white;

        SetApplyLabelText(_joinSetting, ApplicationLabel);

        // Guilds are matched by name only, so the player's own guild row never offers a join
        // button.
        if (_currentPlayer.GuildName == _guildName)
        {
            JoinButton.gameObject.SetActive(false);
        }
    }

    public void OnCellButtonClicked()
    {
        SendJoinRequest();
    }

    /// <summary>
    /// Only AutoJoin and NeedApply write text; any other setting leaves the label's current text as
    /// it is.
    /// </summary>
    private void SetApplyLabelText(int joinSetting, UILabel applyLabel)
    { 
        switch (joinSetting)
        {
            case (int)GuildApplySetting.AutoJoin:
                applyLabel.text = Localization.Get("858");
                break;
            case (int)GuildApplySetting.NeedApply:
                applyLabel.text = Localization.Get("341");                
                break;
            default:
                break;
        }
    }

    private void SendJoinRequest()
    {
        // The && short-circuits: with member_num 30 only the "full" message shows and
        // DoesHaveGuild never runs, so a player who is both blocked and in a guild sees one
        // message.
        if (!IsGuildFull() && !DoesHaveGuild())
        {
            // Need-apply guilds keep the button visible after sending; only auto-join rows hide
            // it.
            if (_joinSetting == (int)GuildApplySetting.AutoJoin)
            {
                JoinButton.gameObject.SetActive(false);
            }

            _currentPlayer.SendRPCGuildApply(_guildName);
        }
    }

    private bool IsGuildFull()
    {
        if (_memberCount >= _guildMaxMember)
        {
            MessageManager.Instance.SendMessage(SystemMessageType.TheClassIsFull, _guildName);
            return true;
        }
        return false;
    }

    private bool DoesHaveGuild()
    {
        // Any GuildName other than the empty string counts as being in a guild, including null.
        if (_currentPlayer.GuildName != string.Empty)
        {
            MessageManager.Instance.SendMessage(SystemMessageType.NeedLeaveOriginalClass);
            return true;
        }

        return false;
    }
}
