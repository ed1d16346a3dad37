/*
 * Sends the mediator's OnMemoryPieceClicked the integer parsed from this button object's name.
 */
using Zenlebex.Framework.Logging;
using UnityEngine;
using OBDATEC;

public class UIJewerlyPageButton : UIButton
{
    protected override void OnClick()
    {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked(int.Parse(gameObject.name));
    }
}
