/*
 * Buttons of the guild join page. Creating a guild runs a chain of callbacks: a confirmation
 * dialog showing the SquardCost constant, then checks that the player has no guild and enough
 * money, then a name input whose result is validated before the create RPC is sent. Search and
 * refresh do no work here; they call mediator members that UIClassJoinList subscribes to. While
 * the page is on, guild list updates are decoded into _guildList.
 */
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;

public class UIClassJoinButton : UIObject
{
    #region Const

    private const string _guildName = "guild_name";

    #endregion

    #region Property

    public UIInput SearchInput;

    #endregion

    #region Field

    private System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> _guildList;

    #endregion

    #region Public Methods

    public void OnSetupClicked()
    {
        // OnSetupNewGuildResult receives the dialog's answer; a false answer does nothing.
        Message2ButtonManager.Instance.Init(
            "361",
            string.Empty,
            OnSetupNewGuildResult,
            BaseData<string, Constant>.Data["SquardCost"].Value01.ToString());
    }

    public void OnSearchClicked()
    {
        if (!string.IsNullOrEmpty(SearchInput.value))
        {
            // UIClassJoinList.OnSearchButtonClicked handles this while the list page is turned on.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnGuildManagePageSearchButtonClicked(SearchInput.value);
        }
        else
        {
            MessageManager.Instance.SendMessage(SystemMessageType.EnterVaildGuildName);
        }

        // The input is cleared on both paths, after the search text has been passed on.
        SearchInput.value = string.Empty;
    }

    public void OnUpdateClicked()
    {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnGuildUpdateButtonClicked();
    }

    #endregion

    #region Protected Methods

    protected override void OnTurnOn()
    {
        SearchInput.value = string.Empty;
        SearchInput.defaultText = Localization.Get("348");
        // Paired with the removal in OnTurnOff, so the handler is attached only while the page is
        // on.
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnGuildListUpdate += OnGuildListUpdate;
        base.OnTurnOn();
    }

    protected override void OnTurnOff()
    {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnGuildListUpdate -= OnGuildListUpdate;
        base.OnTurnOff();
    }

    #endregion

    #region Private Methods

    private void OnSetupNewGuildResult(bool value)
    {
        if (value)
        {
            // Money is checked at confirmation time; the price shown in the dialog and the one
            // compared here are both read from SquardCost.
            if (CurrentPlayer.GuildName != string.Empty)
            {
                MessageManager.Instance.SendMessage(SystemMessageType.NeedLeaveOriginalClass);
                return;
            }
            else if (BasePlayerInfoMediator<MainUIMediator>.Instance.Money <
                BaseData<string, Constant>.Data["SquardCost"].Value01)
            {
                MessageManager.Instance.SendMessage(SystemMessageType.MoneyNotEnough);
                return;
            }
            InputValueStringInfo valueStringInfo = new InputValueStringInfo();
            valueStringInfo.Title = Localization.Get("968");
            valueStringInfo.Content = Localization.Get("349");
            InputBaseController.Init(this, valueStringInfo, OnInputNewGuildNameResult, null, InputBaseController.ControllerType.InputString);
        }
    }

    private void OnInputNewGuildNameResult(string value)
    {
        // A state of 1 is the only accepted result of the no-space check; the empty check follows
        // it.
        int state = StringValidationWB.isValidString((int)SpaceChk.NOSPACE, value);
        if (state != 1)
        {
            MessageManager.Instance.SendMessage(SystemMessageType.EnterVaildGuildName);
            return;
        }
        if (string.IsNullOrEmpty(value))
        {
            MessageManager.Instance.SendMessage(SystemMessageType.EnterVaildGuildName);
            return;
        }
        CurrentPlayer.SendRPCGuildCreate(value);
    }

    private void OnGuildListUpdate(string guildList)
    {
        _guildList = OBDATEC.Protocol.ListOfDictCodec.Decode(guildList);
    }

    private bool IsClassNameExist(string className)
    {
        for (int i = 0; i < _guildList.Count; i++)
        {
            if ((string)_guildList[i][_guildName] == className)
            {
                MessageManager.Instance.SendMessage(SystemMessageType.ClassNameExist);
                return true;
            }
        }
        return false;
    }

    #endregion
}
