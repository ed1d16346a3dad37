/*
 * Bottom bar of the store's buy view, showing localized titles, the selected item's discounted
 * price and the player's money. On enable it fills the optional labels only when they are assigned
 * and reads the price from StoreData for the current store and selected item. It then subscribes
 * to money updates and paints the balance once, and on disable it unsubscribes.
 */
using UnityEngine;
using OBDATEC.Common;


namespace OBDATEC
{
    public class UIObjStoreBottomInfo : UIObject
    {
        [SerializeField]private UILabel _moneyTitle;
        [SerializeField]private UILabel _currentMoneyLabel;
        [SerializeField]private UILabel _pleaseClickLabel;
        [SerializeField]private UILabel _costTitle;
        [SerializeField]private UILabel _costLabel;
        
        protected void OnEnable()
        {
            _moneyTitle.text = Localization.Get("655");
            if(_pleaseClickLabel)
                _pleaseClickLabel.text = Localization.Get("961");
            if(_costTitle)
                _costTitle.text = Localization.Get("654");
            // The current store and the selected item id must both be keys in StoreData.DataDict
            // when this runs.
            if(_costLabel)
                _costLabel.text = MainPlayerInfoComponent.Current.SetPriceTextAfterDiscount(StoreData.DataDict[BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore][BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedItemID].MoneyVal);
            SetupEvents(true);
            UpdateMoney();
        }
        
        protected void OnDisable() 
        {
            SetupEvents(false);
        }
        
        private void SetupEvents(bool isConnected) 
        {
            if(isConnected)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnMoneyUpdated += UpdateMoney;
            }
            else
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnMoneyUpdated -= UpdateMoney;
            }
        }
    
        private void UpdateMoney()
        {
            _currentMoneyLabel.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Money.ToString();
        }
    }
}
