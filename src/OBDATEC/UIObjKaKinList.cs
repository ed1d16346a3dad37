/*
 * Shows the owner's MyKaKinList from SkillMediator in an infinite list, refreshing on turn-on and
 * on each MainUIMediator OnKaKinChange while the page is on; a missing populator skips the
 * refresh.
 */
namespace OBDATEC {
    using System;
    using UnityEngine;

    public class UIObjKaKinList : UIObject {
        public InfiniteListPopulator ItemPopulator;

        protected override void OnTurnOff() {
            base.OnTurnOff();
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnKaKinChange -= new Action(this.Refresh);
        }

        protected override void OnTurnOn() {
            base.OnTurnOn();
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnKaKinChange += new Action(this.Refresh);
            this.Refresh();
        }

        private void Refresh() {
            if (this.ItemPopulator != null) {
                this.ItemPopulator.InitTableView(BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.MyKaKinList);
            }
        }
    }
}
