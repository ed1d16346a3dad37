/*
 * Steps through the enchanting pages in a fixed order and shows or hides the previous and next
 * buttons to match. NowPage's integer value is used as an index into _pagename to get the group
 * name that Manager switches to.
 */
using UnityEngine;
using Zenlebex.Framework;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

public class UIObjEnchantingBottom : UIObject {
  public GameObject PrePageButton;
  public GameObject NextPageButton;
  public EnchantingFlow NowPage = EnchantingFlow.SelectItem;

  /// <summary>
  /// Filled in Start, so page changes before Start would look up a null name.
  /// </summary>
  private string[] _pagename = new string[4];

  public void SetFlow() {
    NowPage = EnchantingFlow.SelectItem;
    SetPageButton();
  }

  /// <summary>
  /// Steps back one page with no lower bound check, then switches to that page's group.
  /// </summary>
  public void RealPrePage(bool prePage) {
    if (prePage == true) {
      NowPage = (EnchantingFlow)((int)NowPage - 1);
      SetPageButton();
      Manager.Change(_pagename[(int)NowPage]);

    }
  }

  public void OnClear() {
    NowPage = EnchantingFlow.SelectItem;
    SetPageButton();
  }

  public void OnClickNextPage() {

    switch (NowPage) {
    case EnchantingFlow.SelectItem:
      // From item selection the flow moves on only when an item is selected and it is equipment;
      // otherwise a system message explains why.
      var Itemtype = OBDATEC.BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem;
      if (Itemtype != null) {
        if (Itemtype.SrcType == ItemType.Equip) {
          NowPage = (EnchantingFlow)((int)NowPage + 1);
          SetPageButton();
          Manager.Change(_pagename[(int)NowPage]);

        } else {
          MessageManager.Instance.SendMessage(SystemMessageType.CanNotEnchant);
        }

      } else {
        MessageManager.Instance.SendMessage(SystemMessageType.PleaseSelectEquip);
      }

      break;

    case EnchantingFlow.EnchantingMenu:
      NowPage = (EnchantingFlow)((int)NowPage + 1);
      SetPageButton();
      Manager.Change(_pagename[(int)NowPage]);
      break;

    }
  }

  protected override void OnTurnOn() {
    base.OnTurnOn();
  }

  protected override void OnTurnOff() {
    base.OnTurnOff();
  }

  // Use this for initialization
  void Start() {
    // These indices must match the integer values of EnchantingFlow, because NowPage is cast
    // straight to an index.
    _pagename[0] = "EnchaneMenu";
    _pagename[1] = "SelectItem";
    _pagename[2] = "EnchantingMenu";
    _pagename[3] = "EnchantingOverView";

    OnStart();
  }

  void TurnOff() {
  }

  /// <summary>
  /// The previous button is shown on every listed page, and next is hidden on the last two. Pages
  /// not listed leave both buttons as they were.
  /// </summary>
  void SetPageButton() {

    switch (NowPage) {
    case EnchantingFlow.SelectItem:
      PrePageButton.SetActive(true);
      NextPageButton.SetActive(true);
      break;

    case EnchantingFlow.EnchantingMenu:
      PrePageButton.SetActive(true);
      NextPageButton.SetActive(false);
      break;

    case EnchantingFlow.EnchantingOverView:
      PrePageButton.SetActive(true);
      NextPageButton.SetActive(false);
      break;

    }
  }
}
