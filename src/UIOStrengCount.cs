/*
 * Counter dialog for how many of the last chosen material to use. The count wraps within 1 and the
 * item's stack size. OK appends it to MaterialCountList to pair with the matching MaterialItemList
 * entry, and Cancel drops that item instead.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Protocol;

public class UIOStrengCount : UIObject {
  public UILabel CountText;
  public UIObjStrengBottom StrengBottomSC;
  private ItemBase _item;
  private int count;

  public void OnClickInc() {
    count++;

    // Wraps forward: with 3 items, a count of 3 becomes 4, which is above 3, so it resets to 1.
    if (count > _item.GetItemNum()) {
      count = 1;
    }

    Refresh();
  }

  public void OnClickDec() {
    count--;

    if (count < 1) {
      // Wraps backward to the stack size; with zero items this leaves the count at 0.
      count = _item.GetItemNum();
    }

    Refresh();
  }

  public void OnClickOK() {
    BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialCountList.Add(count);
    StrengBottomSC.OnSelectCountFinish();
  }

  public void OnClickCancel() {
    BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Remove(_item);
    StrengBottomSC.OnSelectCountFinish();
  }
  protected override void OnTurnOn() {
    base.OnTurnOn();

    count = 1;
    Refresh();
    // MaterialItemList must be non-empty here; the dialog always works on its last entry, the one
    // most recently added.
    _item = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList[BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count - 1];
  }

  protected override void OnTurnOff() {
    base.OnTurnOff();
  }

  void Start() {
    OnStart();
  }

  void Refresh() {
    if (CountText != null) {
      CountText.text = count.ToString();
    }
  }
}
