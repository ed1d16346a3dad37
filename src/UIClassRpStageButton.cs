/*
 * On click, passes the object's name, parsed as an integer, to the mediator.
 */
using UnityEngine;
using OBDATEC;

public class UIClassRpStageButton : UIButton 
{
    protected override void OnClick ()
    {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked(int.Parse(gameObject.name));
    }
}
