/*
 * Edits the guild description and join setting. Turning on decodes the guild data, shows the
 * description, hooks newline-triggered submission, and sets the join toggles from the stored
 * setting. After a short delay it attaches the toggle handlers. A toggle change opens a confirm
 * dialog: yes sends the new setting by RPC, no restores the previous toggle. Description edits
 * pass a string validation before the edit RPC is sent, and guild misc-data updates refresh the
 * shown description.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Protocol;
using System;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

public class UIClassManageSetting : UIObject
{
    #region Field
    public UILabel DescriptionLabel;
    public UIInput DescriptionInput;
    public UIToggle[] Toggle;
    private GuildApplySetting _applySetting;
    private GuildData _guildData;
    /// <summary>
    /// Index of the toggle for the last confirmed setting, used to restore the toggles when the
    /// dialog is cancelled.
    /// </summary>
    private int _togglePreviosValue;
    #endregion
	
    protected override void OnTurnOn()
    {
        Init();
        MainUIMediator.Instance.OnGuildMiscDataUpdate += OnDescriptionUpdate;
    }

    protected override void OnTurnOff()
    {
        MainUIMediator.Instance.OnGuildMiscDataUpdate -= OnDescriptionUpdate;
        // Removes the onChange handler added in Init, so repeated turn-ons don't stack it.
        EventDelegate.Remove(DescriptionInput.onChange, SubmitOnPCVersion);
    }

    private void OnDescriptionUpdate()
    {
        _guildData = GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
        DescriptionLabel.text = _guildData.Description;
        DescriptionInput.defaultText = _guildData.Description;
    }

    private void Init()
    {
        _guildData = GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
        DescriptionLabel.text = _guildData.Description;
        DescriptionInput.defaultText = _guildData.Description;
        EventDelegate.Add(DescriptionInput.onChange, SubmitOnPCVersion);
        SetToggleState();
        // Clear before Add leaves one handler per toggle across turn-ons, and the 0.1 s delay
        // attaches them only after SetToggleState has set the initial values.
        StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 0.1f, () =>
        {
            Toggle[UIClassHelper.FirstJoinSetting].onChange.Clear();
            Toggle[UIClassHelper.FirstJoinSetting].onChange.Add(new EventDelegate(OnJoinSettingChangedFirst));
            Toggle[UIClassHelper.SecondJoinSetting].onChange.Clear();
            Toggle[UIClassHelper.SecondJoinSetting].onChange.Add(new EventDelegate(OnJoinSettingChangedSecond));
            Toggle[UIClassHelper.ThirdJoinSetting].onChange.Clear();
            Toggle[UIClassHelper.ThirdJoinSetting].onChange.Add(new EventDelegate(OnJoinSettingChangedThird));
        }));

    }

    public void OnDescriptionEnter()
    {
        Message2ButtonManager.Instance.Init("538", "974", new OnClickEvt(OnChangeGuildDescription), string.Empty);
    }

    public void OnJoinSettingChangedFirst()
    {
        ChangeCurrentToggleState(UIClassHelper.FirstJoinSetting);
    }

    public void OnJoinSettingChangedSecond()
    {
        ChangeCurrentToggleState(UIClassHelper.SecondJoinSetting);
    }

    public void OnJoinSettingChangedThird()
    {
        ChangeCurrentToggleState(UIClassHelper.ThirdJoinSetting);
    }

    private void ChangeCurrentToggleState(int index)
    {
        if (Toggle[index] == null)
        {
            CommonLogger.Error("[UIClassManageSetting.CheckCurrentToggleState] Toggle Index [" + index + "] is null");
            return;
        }

        // Ignores unchecking and re-selecting the current setting, so only a new choice opens the
        // dialog.
        if (!Toggle[index].value || index == _togglePreviosValue) { return; }

        if (CurrentPlayer == null)
        {
            CommonLogger.Error("[UIClassManageSetting.CheckCurrentToggleState] CurrentPlayer is null");
            return;
        }

        // Toggle indices are taken to be GuildApplySetting values, so FirstJoinSetting to
        // ThirdJoinSetting must match the enum's numbering.
        _applySetting = (GuildApplySetting)index;
        Message2ButtonManager.Instance.Init(GetJoinSettingBoxContent(_applySetting), "970", new OnClickEvt(OnChangeJoinSettingResult), string.Empty);
    } 

    private void OnChangeJoinSettingResult(bool value)
    {
        if (value) 
        { 
            CurrentPlayer.SendRPCGuildEditApplySetting(_applySetting);
            _togglePreviosValue = (int)_applySetting;
        }
        else 
        { 
            // Restores the confirmed toggle and unchecks the one the dialog was opened for.
            Toggle[_togglePreviosValue].value = true; 
            Toggle[(int)_applySetting].value = false;
        }
    }

    private void OnChangeGuildDescription(bool value)
    {
        if (value)
        {
            // Only a result of 1 is accepted; any other result clears the input and shows the
            // prohibited-text message without sending anything.
            int result = StringValidationWB.isValidString(2, DescriptionInput.value);

            if (result != 1)
            {
                DescriptionInput.value = string.Empty;
                MessageManager.Instance.SendMessage(SystemMessageType.IncludeProhibitText);
                return;
            }

            CurrentPlayer.SendRPCGuildEditDescription(DescriptionInput.value);
        }
        else { DescriptionInput.value = string.Empty; }        
    }

    private string GetJoinSettingBoxContent(GuildApplySetting type)
    {
        switch (type)
        {
            case GuildApplySetting.NeedApply:
                return "351";
            case GuildApplySetting.AutoJoin:
                return "352";
            case GuildApplySetting.Deny:
                return "353";
            default:
                return string.Empty;
        }
    }

    private void SetToggleState()
    {
        //Initialized
        for (int i = 0; i < Toggle.Length; i++)
        {
            if (Toggle[i] == null) { continue; }
            Toggle[i].value = false;
        }

        // The stored setting is used directly as an index, so it must fall within the toggle
        // array.
        if (Toggle[_guildData.GuildApplySetting] != null) 
        {
            _togglePreviosValue = _guildData.GuildApplySetting;
            Toggle[_guildData.GuildApplySetting].value = true; 
        }

    }

    /// <summary>
    /// Runs on every input change; once a newline appears, all newlines are stripped and the
    /// description is submitted directly, without the confirm dialog that OnDescriptionEnter shows.
    /// </summary>
    private void SubmitOnPCVersion()
    {
        if (DescriptionInput.value.Contains("\n"))
        {
            DescriptionInput.value = DescriptionInput.value.Replace("\n", string.Empty);
            OnChangeGuildDescription(true);
        }
    }
}
