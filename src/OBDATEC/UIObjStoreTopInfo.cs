/*
 * Top bar of the buy and sell views. Its label shows buy or sell text chosen by the mediator's
 * current act. Its close button returns to the talker view, first clearing sell selections when
 * selling.
 */
using Zenlebex.Framework;

namespace OBDATEC
{
    public class UIObjStoreTopInfo : UIObject
    {
        public UILabel InfoLabel;

        public UIObjStoreList StoreList;

        public UISellItemList SellList;

        public void OnCloseBtnClicked()
        {
            if(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentAct == StoreAct.Sell)
            {
                // Clears both the cell marks and the mediator's selling list, so a later sell
                // starts empty.
                this.SellList.ClearSelections();
            }
            this.Manager.Change("Talker");
        }

        protected override void OnTurnOn()
        {
            if (BasePlayerInfoMediator<StoreMediator>.Instance.CurrentAct == StoreAct.Buy)
            {
                this.InfoLabel.text = Localization.Get("283");
            }
            else if (BasePlayerInfoMediator<StoreMediator>.Instance.CurrentAct == StoreAct.Sell)
            {
                this.InfoLabel.text = Localization.Get("284");
            }
        }
    }
}
