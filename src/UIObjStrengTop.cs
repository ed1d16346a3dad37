/*
 * Top bar of the strengthen screen. Its close button resets the bottom bar's state, closes the
 * screen and restores UI visibility through UserInputManager.
 */
using UnityEngine;
using Zenlebex.Framework;

public class UIObjStrengTop : OBDATEC.UIObject
{
    public UIObjStrengBottom StrengBottomSC;

    public void OnPressClose()
    {
        // The reset comes before Manager.Close, so the shared selection is cleared as the screen
        // goes away.
        StrengBottomSC.OnClear();
        Manager.Close();
        Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, true, "UIObjStrengTop.OnPressClose");
    }

    /// <summary>
    /// 開啟
    /// </summary>
    protected override void OnTurnOn()
    {
        base.OnTurnOn();
    }
    /// <summary>
    /// 關閉
    /// </summary>
    protected override void OnTurnOff()
    {
        base.OnTurnOff();
    }
    // Use this for initialization
    void Start () 
    {
        this.OnStart();
    }
}
