/*
 * Mail screen close button: hides its own object and switches the UI manager to MainPage.
 */
using UnityEngine;

public class UIMailCloseButton : OBDATEC.UIObject
{
    public void OnClickClose()
    {
        gameObject.SetActive(false);
        Manager.Change("MainPage");
    }

    protected override void OnTurnOn()
    {
    }

    protected override void OnTurnOff()
    {
    }

}
