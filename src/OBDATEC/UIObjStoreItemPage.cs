/*
 * Shows one store item's detail page, asks for a purchase quantity and sends the buy request.
 * ShowItemPage records the item ID, fills the info panel with how many the player already owns,
 * and shows one of two vendor textures chosen by the current store ID. CloseUI undoes this: it
 * switches to the matching "pre" textures and resets the mediator's selected item. Confirm opens
 * an input window that reads the mediator's CurrentSelectedItemID rather than _itemID, so that
 * selection must be set before Confirm. Its callback, SendBuyItem, checks funds, sends the RPC,
 * closes the page and then shows the confirm page, in that order.
 */
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIObjStoreItemPage : UIGroup
    {
        private static readonly string pleaseInputNumberKey = "794";

        /// <summary>
        /// Passed to the input window as MaxValue. Because it is static, every instance shares it.
        /// </summary>
        private static int defaultBuyMax = 999;

        /// <summary>
        /// Static, so every page instance shares the last item shown. ShowItemPage writes it and
        /// the info panel reads it.
        /// </summary>
        private static int _itemID;

        [SerializeField]
        private StackableItemInfo _info;

        [SerializeField]
        private UIObjStoreConfirmPage _confirmPage;

        [SerializeField]
        private UITexture _vender1;

        [SerializeField]
        private UITexture _vender2;

        [SerializeField]
        private UITexture _preVender1;

        [SerializeField]
        private UITexture _preVender2;

        public void ShowItemPage(int itemID)
        {
            gameObject.SetActive(true);

            _itemID = itemID;

            _info.TurnOnShop(_itemID, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(_itemID, ItemFilterType.All));

            // At most one vendor texture is shown, chosen by comparing the current store ID. For
            // any other store ID both stay hidden.
            _vender1.gameObject.SetActive(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore == 70000012);
            _vender2.gameObject.SetActive(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore == 70000011);

            _preVender1.gameObject.SetActive(false);
            _preVender2.gameObject.SetActive(false);

            TurnOn();
        }

        public void Confirm()
        {
            ShowInputWindow();
        }

        public void Abandon()
        {
            CloseUI();
        }

        private void CloseUI()
        {
            // The GameObject stays active until the group reports ready after TurnOn(false). The
            // handler then replaces OnGroupReady with an empty one, so the hide does not fire
            // again on a later turn-on.
            OnGroupReady += uiGroup =>
            {
                gameObject.SetActive(false);
                OnGroupReady = a => { };
            };

            TurnOn(false);

            _vender1.gameObject.SetActive(false);
            _vender2.gameObject.SetActive(false);

            _preVender1.gameObject.SetActive(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore == 70000012);
            _preVender2.gameObject.SetActive(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore == 70000011);

            // Setting this to 0 clears the selection. ShowInputWindow and SendBuyItem look up
            // store data by this ID, so it must be set again before the next Confirm.
            BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedItemID = 0;
        }

        private void ShowInputWindow()
        {
            var inputInfo = new InputValueInfo();
            inputInfo.Title = Localization.Get(pleaseInputNumberKey);
            inputInfo.Content = ItemDataUtility.GetItemName(BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedItemID);
            // The unit price is the discounted price text parsed back into an int. int.Parse
            // throws if that text is not a plain integer.
            inputInfo.ItemUnitPrice = int.Parse(MainPlayerInfoComponent.Current.SetPriceTextAfterDiscount(StoreData.DataDict[BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore][BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedItemID].MoneyVal));
            inputInfo.MaxValue = defaultBuyMax;
            inputInfo.DisplayType = CenterDisplayType.CPSetBuy;
            // SendBuyItem receives the entered quantity as a string.
            InputBaseController.Init(this, inputInfo, SendBuyItem);
        }

        private void SendBuyItem(string value)
        {
            int num = int.Parse(value);
            // A zero or negative quantity does nothing and leaves the page open.
            if (num > 0)
            {
                StoreData itemToBuy = StoreData.DataDict[BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore][BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedItemID];

                // The required sum is MoneyVal times the quantity, e.g. 120 each × 5 = 600. If the
                // player has less, a system message is sent and the page stays open.
                if(BasePlayerInfoMediator<MainUIMediator>.Instance.Money >= itemToBuy.MoneyVal * num)
                {
                    // The request is sent before CloseUI, so the mediator's current selection is
                    // still intact when it is sent; CloseUI sets it to 0.
                    BasePlayerInfoMediator<StoreMediator>.Instance.SendRPCStoreShop(num);
                    CloseUI();
                    _confirmPage.ShowAndWaitForResult();
                }
                else
                {
                    MessageManager.Instance.SendMessage((SystemMessageType)303);
                }
            }
        }
    }
}
