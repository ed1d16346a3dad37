/*
 * Confirmation popup for store buy and sell requests. ShowAndWaitForResult shows only the
 * background and listens for a single OnStoreResult. OnReceivingResult detaches itself, then
 * either writes the success text and opens the full page, or handles the failure. A failed buy
 * reuses the page with a no-space message, while a failed sell posts a system message and closes.
 * ShowConfirmPage and CloseConfirmPage swap the vendor textures by the current store id, and
 * closing deactivates the object only after the group reports ready.
 */
using UnityEngine;
using OBDATEC.Common;


namespace OBDATEC
{
    public class UIObjStoreConfirmPage : UIGroup
    {
        /// <summary>
        /// Localization keys read through Localization.Get; the text under BuyFormat is used as a
        /// format string that takes the item name and the count.
        /// </summary>
        private const string BuyFormat = "962";
        private const string SellString = "963";
        private const string NoSpace = "SYS000259";
        
        [SerializeField]private UIObject _backGround;
        [SerializeField]private GameObject _infoArea;
        [SerializeField]private GameObject _bottomArea;
        
        [SerializeField]private UILabel  _infoLabel;
        [SerializeField]private UIButton _confirmButton;
        [SerializeField]private UILabel  _buttonLabel;
        
        [SerializeField]private UITexture _vender1;
        [SerializeField]private UITexture _vender2;
        [SerializeField]private UITexture _preVender1;
        [SerializeField]private UITexture _preVender2;
        
        public void ShowAndWaitForResult()
        {
            gameObject.SetActive(true);
            _backGround.Turn(true);
            _infoArea.SetActive(false);
            _bottomArea.SetActive(false);
            BasePlayerInfoMediator<StoreMediator>.Instance.OnStoreResult += OnReceivingResult;
        }
        
        /// <summary>
        /// Unsubscribing first means each ShowAndWaitForResult call handles exactly one result.
        /// </summary>
        public void OnReceivingResult(bool result, int itemID, int count)
        {
            BasePlayerInfoMediator<StoreMediator>.Instance.OnStoreResult -= OnReceivingResult;
            
            if(result == false) {
                OnErrorResult();
            } else {
                RefreshInfoString(itemID, count);
                ShowConfirmPage();
            }
        }
        
        public void ShowConfirmPage()
        {
            // Each vendor texture is shown only for its own store id, so any other store shows
            // neither.
            _vender1.gameObject.SetActive(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore == 70000012);
            _vender2.gameObject.SetActive(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore == 70000011);
            _preVender1.gameObject.SetActive(false);
            _preVender2.gameObject.SetActive(false);
            
            gameObject.SetActive(true);
            _infoArea.SetActive(true);
            _bottomArea.SetActive(true);
            TurnOn(true);
        }
        
        public void CloseConfirmPage()
        {
            // This one-time handler deactivates the object once the group finishes turning off,
            // then replaces OnGroupReady with an empty delegate, which drops every other handler
            // attached to it as well.
            OnGroupReady += delegate(UIGroup uiGroup) {
                gameObject.SetActive(false);
                OnGroupReady = delegate(UIGroup a) {};
            };
            _vender1.gameObject.SetActive(false);
            _vender2.gameObject.SetActive(false);
            _preVender1.gameObject.SetActive(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore == 70000012);
            _preVender2.gameObject.SetActive(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore == 70000011);
            _backGround.Turn(false);
            TurnOn(false);
        }
        
        private void RefreshInfoString(int itemID, int count)
        {
            if(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentAct ==  StoreAct.Buy)
            {	
                string itemName = ItemDataUtility.GetItemName(itemID);
                // For example, an item named X bought 3 times fills the format's {0} with X and
                // {1} with "3".
                _infoLabel.text = string.Format(Localization.Get(BuyFormat), itemName, count.ToString());
            }
            else
            {
                _infoLabel.text = Localization.Get(SellString);
            }
        }
    
        private void OnErrorResult()	
        {
            if(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentAct ==  StoreAct.Buy)
            {
                _infoLabel.text = Localization.Get(NoSpace);
                ShowConfirmPage();
            }
            else
            {
                MessageManager.Instance.SendMessage(SystemMessageType.StoreSellFail);
                CloseConfirmPage();
            }
        }
    }
}
