using UnityEngine;
using OBDATEC;

/// <summary>
/// Top bar of the manufacture pages: it sets the title from the current group and offers return and
/// close, each telling the mediator the item list is being destroyed before switching or closing.
/// </summary>
public class UIObjManufactureTop : UIObject
{
    public UILabel TitleLabel;

    public void OnPressReturn()
    {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
        Manager.Change("ManufactureMenu");
    }

    public void OnPressClose()
    {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
        Manager.Close();
    }

    protected override void OnTurnOn()
    {
        // The create-select group gets localization key 295; every other group gets 296.
        TitleLabel.text = Localization.Get((Manager.NowGroup == "CreateSelectItem") ? "295" : "296");

        base.OnTurnOn();
    }

    protected override void OnTurnOff()
    {
        base.OnTurnOff();
    }

    private void Start()
    {
        OnStart();
    }
}
