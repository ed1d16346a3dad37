/*
 * Menu entry for enchanting. It can switch to the item-selection group, or open the newer
 * EnchantRoot screen and hand it a close action that closes this menu and shows the top UI again.
 */
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC;

public class UIObjEnchenTop : UIObject {
  public UIObjEnchenTop() {
  }

  public void ClickEnchan() {
    Manager.Change("SelectItem");
  }

  public void ClickEnchantNew() {
    // The group manager is stored in the mediator, with its return group set to the start group,
    // so EnchantSourceSelect's return and close handlers can reach it.
    Manager.Change(Manager.EmptyGroup);
    Manager.ReturnGroup = Manager.StartGroup;
    OBDATEC.BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager = Manager;
    Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UIVisibleUtility.TYPE.TopUI, true, "UIObjEnchenTop.OnClickClose");
    // The callback reads EnchantRoot.Instance after _instance is set, so on a fresh load it clears
    // the flag on the loaded root and OnCloseClick then skips its own top-UI restore.
    EnchantRoot.Instance.Init(delegate {
      EnchantRoot.Instance.IsNeedChangeUIVisibleWhenClose = false;
    });
    // Set after Init, so while loading it lands on the placeholder and is carried to the loaded
    // root when loading finishes.
    EnchantRoot.Instance.CloseAct = OnClickClose;
  }

  public void OnClickClose() {
    Manager.Close();
    Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UIVisibleUtility.TYPE.TopUI, true, "UIObjEnchenTop.OnClickClose");
  }

  protected override void OnTurnOn() {
    Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UIVisibleUtility.TYPE.TopUI, false, "UIObjEnchenTop.OnClickClose");
    base.OnTurnOn();
  }

  protected override void OnTurnOff() {
    Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UIVisibleUtility.TYPE.TopUI, true, "UIObjEnchenTop.OnClickClose");
    base.OnTurnOff();
  }
}
