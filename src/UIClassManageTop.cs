/*
 * Title bar whose text follows the current group. Its close button returns to InitMenu from any
 * other group and closes the manager only from InitMenu itself.
 */
using UnityEngine;
using Protocol;
using OBDATEC;

public class UIClassManageTop : UIObject
{
    public UILabel ClassManageTitle;

    public void CloseButtonClicked()
    {
        if (Manager.NowGroup != "InitMenu")
        {
            Manager.Change("InitMenu");
        }
        else                            
        {
            Manager.Close();            
        }      
    }

    protected override void OnTurnOn()
    {
        SetTitle(Manager.NowGroup);
        base.OnTurnOn();
    }

    protected override void OnTurnOff()
    {
        base.OnTurnOff();
    }

    private void SetTitle(string nowGroup)
    {
        // Groups not listed here leave the title text unchanged.
        switch(nowGroup)
        {
            case "ClassJoinList":
                ClassManageTitle.text = Localization.Get("324");
                break;
            case "ClassRank":
                ClassManageTitle.text = Localization.Get("325");
                break;
            case "ClassManage":
                ClassManageTitle.text = Localization.Get("326");
                break;
            default:
                break;
        }
    }
}
