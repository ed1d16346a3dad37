/*
 * Closes the enchanting screen through Manager and shows the top UI again, but only when RealClose
 * is passed true.
 */
using UnityEngine;
using Zenlebex.Framework;
using OBDATEC;

public class UIObjEnchantingTop : OBDATEC.UIObject {
  public UIObjEnchantingBottom EnchanBottomSC;
  public void OnPressClose() {

    if (EnchanBottomSC.NowPage == EnchantingFlow.EnchantingMenu) {
      RealClose(true);
    } else {
      RealClose(true);
    }
  }

  public void RealClose(bool close) {
    if (close == true) {
      Manager.Close();
      Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UIVisibleUtility.TYPE.TopUI, true, "UIObjEnchantingTop.RealClose");
    }
  }

  void Start() {
    OnStart();
  }
}
