/*
 * Mail screen top bar with title and count labels; close asks Manager to close, return switches to
 * MainPage.
 */
using UnityEngine;

public class UIMailTop : OBDATEC.UIObject
{
    public UILabel MailPageTitle;
    public UILabel MailCount;

    public void OnClickClose()
    {
        Manager.Close();
    }

    public void OnReturnClicked()
    {
        Manager.Change("MainPage");
    }
    protected override void OnTurnOn()
    {
    }

    protected override void OnTurnOff()
    {
    }

    void OnMailCountUpdate(int count)
    { 
    
    }
}
