/*
 * Header of the kakin pages showing the diamond count from MainUIMediator, refreshed on turn-on
 * and on each OnDiamondUpdated while shown; close and return both change to MainPage.
 */
namespace OBDATEC {
    using System;
    using UnityEngine;

    public class UIObjKaKinTop : UIObject {
        public GameObject KaKinPageRoot;
        private UILabel _diamondLabel;

        public void OnBuyDiamond() {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OpenDiamondMenu();
        }

        public void OnBuyMoney() {
        }

        public void OnClickClose() {
            base.Manager.Change("MainPage");
        }

        public void OnClickReturn() {
            base.Manager.Change("MainPage");
        }

        protected override void OnTurnOff() {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnDiamondUpdated -= new Action(this.Refresh);
            base.OnTurnOff();
        }

        protected override void OnTurnOn() {
            // Finds the child label named DiamondLabel before Refresh reads it; if several match,
            // the last one found is kept.
            UILabel[] componentsInChildren = base.GetComponentsInChildren<UILabel>();
            for (int i = 0; i < componentsInChildren.Length; i++) {
                if (componentsInChildren[i].name == "DiamondLabel") {
                    this._diamondLabel = componentsInChildren[i];
                }
            }
            base.OnTurnOn();
            this.Refresh();
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnDiamondUpdated += new Action(this.Refresh);
        }

        /// <summary>
        /// Unsubscribes here too, so a destroyed page is not left attached to the mediator's
        /// OnDiamondUpdated.
        /// </summary>
        private void OnDestroy() {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnDiamondUpdated -= new Action(this.Refresh);
            base.OnTurnOff();
        }

        private void Refresh() {
            this._diamondLabel.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Diamond.ToString();
        }
    }
}
