/*
 * The right panel shows item info when a left cell is first clicked. While turned on it listens to
 * the mediator's accessory button event. On state 0 it opens AccessoryItemInfo for that equip and
 * plays the status tween with false. Turning off plays it with true and closes the info.
 */
using UnityEngine;

namespace OBDATEC
{
    using Protocol;

    public class AccessoryRight : UIObject
    {
        public UIPlayTween StatusTweener;
        public UIObjAbliltyInfoSeek AbilityInfoSeek;
        public AccessoryItemInfo AccessoryItemInfo;
        public UIWidget StatusWidget;
        public UIWidget ItemInfoWidget;

        protected override void OnTurnOn()
        {
            AbilityInfoSeek.OnTurnOn();
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAccessoryBtnClicked += OnAccessoryBtnClicked;
            base.OnTurnOn();
        }

        protected override void OnTurnOff()
        {
            AbilityInfoSeek.OnTurnOff();
            StatusTweener.Play(true);
            AccessoryItemInfo.TurnOff();
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAccessoryBtnClicked -= OnAccessoryBtnClicked;
            base.OnTurnOff();
        }

        void OnDestroy()
        {
            // Removes the handler again if the object is destroyed without being turned off;
            // removing a handler that is not there does nothing.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnAccessoryBtnClicked -= OnAccessoryBtnClicked;
        }

        private void OnAccessoryBtnClicked(int state, Equip equip)
        {
            if (state == 0)
            {
                AccessoryItemInfo.TurnOn(equip, false, true);
                StatusTweener.Play(false);
            }
        }
    }
}
