/*
 * Action buttons for a player cell. Start localizes the button labels, finds the enclosing
 * PlayerCellBehavior and subscribes to CharacterInfoScript's callback, which OnDestroy removes.
 * Each handler acts on the name the cell shows at the time of the tap. Most handlers pass that
 * name to the local player's OnClickInviteSocialConfirm with a confirm type. Trade goes through a
 * level check first, and team join posts to the chat mediator instead. CallBack shows or hides an
 * ancestor of the cell.
 */
using UnityEngine;

using OBDATEC.ClientPlugin;
using Zenlebex.Framework;

public class PlayerInfoCellButton : MonoBehaviour
{
    #region UI
    public UILabel PlayerInfoBtn;
    public UILabel TalkBtn;
    public UILabel TradBtn;
    public UILabel InviteFriendBtn;
    public UILabel RemoveFriendBtn;
    public UILabel BlackBtn;
    public UILabel BlackDelBtn;
    public UILabel TeamInviteBtn;
    public UILabel TeamKickBtn;
    public UILabel TeamJoinBtn;
    public UILabel TeamLeaveBtn;
    public FriendData Fdata;

    /// <summary>
    /// Set in Start from the nearest parent, replacing any value assigned before; when none is
    /// found, the target name is null.
    /// </summary>
    public OBDATEC.PlayerCellBehavior Cell;
    
    // Read at the tap: InfiniteListPopulator fills the same cell again for each new list.
    private string targetPlayerName
    {
        get { return Cell != null ? Cell.PlayerName.text : null; }
    }

    #endregion

    private OBDATEC.ClientPlugin.PlayerInfo _currentPlayer;
    private OBDATEC.ClientPlugin.PlayerInfo CurrentPlayer
    {
        get
        {
            // A null result, for example when Info isn't a PlayerInfo, isn't cached, so the lookup
            // repeats on the next access.
            if (_currentPlayer == null)
            {
                _currentPlayer = OBDATEC.MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
            }

            return _currentPlayer;
        }
    }

    public void OnClickPlayerInfo()
    {
        CharacterInfoScript.Instance.Init(targetPlayerName);
    }

    public void OnClickTalk()
    {
        Singleton<UserInputManager>.Instance.UIEvent.ChatEvent(targetPlayerName);
    }

    public void OnClickTrade()
    {
        // Passes the local player's level, the target name and the confirm method as the check's
        // callback.
        OBDATEC.UITransactionHelper.CheckLevel(CurrentPlayer.PlayerLevel, targetPlayerName, CurrentPlayer.OnClickInviteSocialConfirm);
    }

    public void OnClickInviteFriend()
    {
        CurrentPlayer.OnClickInviteSocialConfirm(targetPlayerName, OBDATEC.ClientPlugin.PlayerInfo.SocialConfirmType.FriendConfirm);
    }

    public void OnClickRemoveFriend()
    {
        CurrentPlayer.OnClickInviteSocialConfirm(targetPlayerName, OBDATEC.ClientPlugin.PlayerInfo.SocialConfirmType.FriendDelConfirm);
    }

    public void OnClickBlack()
    {
        CurrentPlayer.OnClickInviteSocialConfirm(targetPlayerName, OBDATEC.ClientPlugin.PlayerInfo.SocialConfirmType.BlackConfirm);
    }

    public void OnClickBlackDel()
    {
        CurrentPlayer.OnClickInviteSocialConfirm(targetPlayerName, OBDATEC.ClientPlugin.PlayerInfo.SocialConfirmType.BlackDelConfirm);
    }

    public void OnClickTeamInvite()
    {
        CurrentPlayer.OnClickInviteSocialConfirm(targetPlayerName, OBDATEC.ClientPlugin.PlayerInfo.SocialConfirmType.TeamInviteConfirm);
    }

    public void OnClickTeamKick()
    {
        CurrentPlayer.OnClickInviteSocialConfirm(targetPlayerName, OBDATEC.ClientPlugin.PlayerInfo.SocialConfirmType.TeamKickConfirm);
    }

    public void OnClickTeamJoin()
    {
        // Uses no target name, unlike the other handlers.
        OBDATEC.BasePlayerInfoMediator<OBDATEC.ChatMediator>.Instance.ReceiveNewChat(9, string.Empty, string.Empty, "OnClickTeamJoin");
    }

    public void OnClickTeamLeave()
    {
        CurrentPlayer.OnClickInviteSocialConfirm(targetPlayerName, OBDATEC.ClientPlugin.PlayerInfo.SocialConfirmType.TeamLeaveConfirm);
    }

    public void Start()
    {
        PlayerInfoBtn.text = Localization.Get("513");
        TalkBtn.text = Localization.Get("315");
        TradBtn.text = Localization.Get("316");
        InviteFriendBtn.text = Localization.Get("317");
        RemoveFriendBtn.text = Localization.Get("514");
        BlackBtn.text = Localization.Get("524");
        BlackDelBtn.text = Localization.Get("515");
        TeamInviteBtn.text = Localization.Get("318");
        TeamKickBtn.text = Localization.Get("516");
        TeamJoinBtn.text = Localization.Get("319");
        TeamLeaveBtn.text = Localization.Get("517");

        Cell = GetComponentInParent<OBDATEC.PlayerCellBehavior>();

        // The shared instance holds this handler until OnDestroy removes it.
        CharacterInfoScript.Instance.Callback += CallBack;
    }

    private void CallBack(bool show)
    {
        if (Cell != null)
        {
            // Toggles the object four parents above the cell, so the cell must sit at least four
            // levels deep.
            Cell.gameObject.transform.parent.transform.parent.transform.parent.transform.parent.gameObject.SetActive(show);
        }
    }

    void OnDestroy()
    {
        // Unsubscribed so the shared instance stops calling into this destroyed button.
        CharacterInfoScript.Instance.Callback -= CallBack;
    }
}
