/*
 * Navigation buttons for the guild screens: close, join list, guild RP billboard, and a manage
 * page limited to members with a non-zero position. Turning on hides the manage button for players
 * without a guild or in a system guild, re-shows it otherwise, and requests the guild's total RP.
 */
using Protocol;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

public class UIClassManageTopRight : UIObject
{
    public UILabel TopRightTitle;
    public UIGrid TopRightButtonGrid;
    public UILabel ClassListButton;
    public UILabel ClassRankButton;
    public UIButton ClassManagerButton;

    private GuildData _guildData;

    public void CloseButtonClicked()
    {
        Manager.Close();
    }

    public void ClassListButtonClicked()
    {
        Manager.Change("ClassJoinList");
    }

    public void ClassRankButtonClicked()
    {
        // ReturnGroup is set before the Manager is handed to the billboard's state controller.
        Manager.ReturnGroup = Manager.StartGroup;
        BillboardController.TurnOn(BillBoardType.NewBillboardGuildRP, new UIStateController(OBDATEC.BillboardEntryPoint.UIGroupManager, null, Manager, null, null));
    }

    public void ClassManageButtonClicked()
    {
        _guildData = GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
        Dictionary<string, object> _playerDict;
        if (_guildData.MemberDict.TryGetValue(CurrentPlayer.PlayerName, out _playerDict))
        {
            // Position 0 gets a permission message; a player missing from MemberDict gets neither
            // a message nor a page change.
            if ((int)_playerDict["guild_pos"] == 0)
            {
                MessageManager.Instance.SendMessage(SystemMessageType.InsufficientPermissions);
                return;
            }

            Manager.Change("ClassManage");
        }
    }

    protected override void OnTurnOn()
    {
        if (!string.IsNullOrEmpty(MainUIMediator.Instance.PlayerGuildData))
        {
            _guildData = GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
        }

        // With an empty guild name the system-guild check is skipped; otherwise it reads
        // _guildData, which keeps its earlier value when PlayerGuildData is empty.
        if (string.IsNullOrEmpty(CurrentPlayer.GuildName) || _guildData.SystemGuild == UIClassHelper.SysGuild)
        {
            ClassManagerButton.gameObject.SetActive(false);
        }
        else
        {
            if (!ClassManagerButton.gameObject.activeSelf)
            {
                ClassManagerButton.gameObject.SetActive(true);
                // The grid is repositioned only when the button is shown again, so the row closes
                // up around it.
                TopRightButtonGrid.Reposition();
            }
        }

        CurrentPlayer.SendRPCGuildGetTotalRP();
        TopRightTitle.text = Localization.Get("BU99992");
        base.OnTurnOn();
    }

    protected override void OnTurnOff()
    {
        base.OnTurnOff();
    }
}
