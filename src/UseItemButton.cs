using OBDATEC;

/// <summary>
/// An item button of the action HUD (BtnItem0, BtnItem1): it holds the usable item that
/// SetSkillName put on it, and ClickAction (its click, or the keyboard's bracket keys) uses one of
/// that item from the backpack, as the hub's item use does, unless the button is cooling down or
/// switched off.
/// </summary>
public class UseItemButton : CDButton
{
    public void ClickAction()
    {
        if (_isCD || !_isEnable || _skillID == 0 || MainPlayerInfoComponent.Current == null)
        {
            return;
        }
        MainPlayerInfoComponent.Current.Info.SendRPCUseItem(0, _skillID, MainPlayerInfoComponent.Current.transform.forward, string.Empty, false);
    }
}
