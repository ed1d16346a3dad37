/*
 * On click, passes its GameObject name, parsed as an integer, to the mediator.
 */
using UnityEngine;
using OBDATEC;

public class UIRootMemberKickButton : UIButton
{
    protected override void OnClick()
    {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemberKickButtonClicked(int.Parse(gameObject.name));
    }
}
