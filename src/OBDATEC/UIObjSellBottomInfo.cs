/*
 * Keeps the sell screen's bottom bar in step with the player's money and the current sell
 * selection. On enable it fills the fixed localized titles and button captions, reads the current
 * values once, then subscribes to the money and selling-list events so later changes repaint the
 * labels. On disable the same handlers are removed. The selected count is shown against
 * StoreMediator.MaxSellCount next to the price from GetSellingPrice, and the sell button is
 * enabled only while the selection is non-empty.
 */
using System.Text;
using UnityEngine;


namespace OBDATEC
{
    public class UIObjSellBottomInfo : UIObject
    {
        // Inspector Binders
        // Title
        [SerializeField]private UILabel _soldTitle;
        [SerializeField]private UILabel _moneyTitle;
        [SerializeField]private UILabel _alreadySelectTitle;
        // Label
        [SerializeField]private UILabel _soldLabel;
        [SerializeField]private UILabel _currentMoneyLabel;
        [SerializeField]private UILabel _alreadySelectLabel;
        // Button
        [SerializeField]private UIButton _clearButton;
        [SerializeField]private UIButton _sellButton;
        // Button Label
        [SerializeField]private UILabel _clearButtonLabel;
        [SerializeField]private UILabel _sellButtonLabel;
    
        /// <summary>
        /// Static, so one builder is shared by every instance; UpdateSoldContent resets its length
        /// before each use so earlier text never carries into the next result.
        /// </summary>
        private static StringBuilder _builder = new StringBuilder();
        
        /// <summary>
        /// Adds or removes the same three handlers depending on the flag; calls must pair true with
        /// false, because each extra true call adds another subscription and the handlers would
        /// then run more than once per event.
        /// </summary>
        public void SetupEvents(bool isConnected)
        {
            if(isConnected)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnMoneyUpdated += UpdateMoney;
                BasePlayerInfoMediator<StoreMediator>.Instance.OnSellingListChanged += UpdateSoldContent;
                BasePlayerInfoMediator<StoreMediator>.Instance.OnSellingListChanged += UpdateSellButtonState;
            }
            else
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnMoneyUpdated -= UpdateMoney;
                BasePlayerInfoMediator<StoreMediator>.Instance.OnSellingListChanged -= UpdateSoldContent;
                BasePlayerInfoMediator<StoreMediator>.Instance.OnSellingListChanged -= UpdateSellButtonState;
            }
        }

        protected void OnEnable()
        {
            _soldTitle.text = Localization.Get("964");
            _moneyTitle.text = Localization.Get("655");
            _alreadySelectTitle.text = Localization.Get("965");
            _clearButtonLabel.text = Localization.Get("966");
            _sellButtonLabel.text = Localization.Get("288");
            // Values are read once before subscribing, so the bar is correct even if no event
            // fires while it is shown.
            UpdateMoney();
            UpdateSoldContent();
            UpdateSellButtonState();
            SetupEvents(true);
        }

        protected void OnDisable()
        {
            SetupEvents(false);
        }

        private void UpdateMoney()
        {
            _currentMoneyLabel.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Money.ToString();
        }
    

        private void UpdateSoldContent() 
        {
            // For example, 3 selected items with a MaxSellCount of 10 would produce "3/10".
            _builder.Length = 0;
            _builder.Append(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedList.Count.ToString());
            _builder.Append('/');
            _builder.Append(StoreMediator.MaxSellCount.ToString());
        
            _alreadySelectLabel.text = _builder.ToString();
            _soldLabel.text = BasePlayerInfoMediator<StoreMediator>.Instance.GetSellingPrice().ToString();
        }

        private void UpdateSellButtonState()
        {
            // UpdateColor is called right after changing enabled so the button's appearance
            // follows the new state.
            _sellButton.enabled = BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedList.Count != 0;
            _sellButton.UpdateColor (_sellButton.enabled, true);
        }
        
    }
}
