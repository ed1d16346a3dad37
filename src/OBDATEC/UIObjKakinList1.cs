/*
 * Lists up to ten items of the EggTable entry selected by MainUIMediator's StrengNeedMoney,
 * showing a name and quality in each slot and hiding the unused slots.
 */
namespace OBDATEC {
    using System.Collections.Generic;
    using UnityEngine;
    using OBDATEC.Common;

    public class UIObjKakinList1 : UIObject {
        public GameObject[] Obj = new GameObject[10];
        public UILabel[] ItemName = new UILabel[10];
        public ItemQualityInfo[] Star = new ItemQualityInfo[10];
        public UILabel Title;
        public UILabel Button;
        private int _objCount;

        public override void OnAnimationFinished() {
            base.gameObject.SetActive(true);
        }

        public void OnReturn() {
            base.Manager.ChangeToPrev();
        }

        protected override void OnTurnOff() {
            base.OnTurnOff();
        }

        protected override void OnTurnOn() {
            base.OnTurnOn();
            this._objCount = 10;
            int index = 0;
            // Slots are filled in the order ItemList enumerates; entries past the tenth are
            // skipped.
            foreach (KeyValuePair<int, ItemUnit> pair in BaseData<int, EggTable>.Data[BasePlayerInfoMediator<MainUIMediator>.Instance.StrengNeedMoney].ItemList) {
                if (index >= this._objCount) {
                    break;
                }
                // Unity's object test skips slots that are unassigned or destroyed; the index
                // still advances, so that item is left out rather than moved to the next slot.
                if (this.Obj[index]) {
                    this.Obj[index].SetActive(true);
                    this.ItemName[index].text = Localization.Get("N" + pair.Key);
                    this.Star[index].Init(pair.Key);
                }
                index++;
            }
            // Continues from the first unused slot, so with 4 items, slots 4 to 9 are hidden.
            for (; index < this._objCount; index++) {
                if (this.Obj[index]) {
                    this.Obj[index].SetActive(false);
                }
            }
            this.Title.text = Localization.Get("759");
            this.Button.text = Localization.Get("109");
        }
    }
}
