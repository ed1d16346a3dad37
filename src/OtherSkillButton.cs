/*
 * Skill button that fires its click action on press-down instead of release, with its enabled
 * state driven by UI action events of type 9.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Framework;
using OBDATEC.ClientPlugin;

public class OtherSkillButton : CDButton
{
    private List<EventDelegate> _eventDelegateListCache;

    public OtherSkillButton() : base() {}

    public override void Start()
    {
        base.Start();      
        // Removing before adding keeps exactly one registration of ActionSet if Start runs again.
        Singleton<UserInputManager>.Instance.UIEvent.RemoveActionEvent(ActionSet);
        Singleton<UserInputManager>.Instance.UIEvent.AddActionEvent(ActionSet);
    }

    public new void OnDestroy()
    {
        base.OnDestroy();
        Singleton<UserInputManager>.Instance.UIEvent.RemoveActionEvent(ActionSet);
    }

    public void ActionSet(int actionType, bool enable)
    {
        if (actionType == 9)
        {
            SetEnableAction(enable);
        }
    }

    /// <summary>
    /// Left empty so that releasing the button does not trigger the action a second time after
    /// OnPress.
    /// </summary>
    protected override void OnClick()
    {
    }

    protected override void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            base.OnClick();
        }
        base.OnPress(isPressed);
    }

}
