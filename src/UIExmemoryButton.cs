/*
 * A click passes the object's name, parsed as an int, to the mediator; OuterOnClick triggers the
 * same path.
 */
using UnityEngine;
using OBDATEC;

public class UIExmemoryButton : UIButton
{
    public void OuterOnClick()
    {
        this.OnClick();
    }

    protected override void OnClick()
    {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked(int.Parse(gameObject.name));
    }
}
