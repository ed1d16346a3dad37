/*
 * Runs the diamond shop page on Google Play in-app billing. OnTurnOn subscribes to the
 * GoogleIABManager events and the MainUIMediator diamond callbacks, starts billing and asks
 * KakinMediator for a version check; OnTurnOff removes the same handlers and unbinds the billing
 * service. When MainUIMediator raises OnGetNewDiamondTable, the page queries inventory for the
 * known product ids, consumes owned purchases and fills the list with the matching SKUs in sorted
 * order. A list click starts a purchase, and the verification event hands the purchase data to
 * KakinMediator's cache.
 */
namespace OBDATEC {
    using Zenlebex.Framework;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SocialPlatforms.GameCenter;
    using OBDATEC.Common;

    public class UIObjKaKinDiamondList : UIObject {
        private const string _key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        public InfiniteListPopulator ItemPopulator;
        public UILabel Title;
        public UILabel UseRule;
        public UIButton AnnouncementButton;
        private GoogleSkuInfo _product;
        /// <summary>
        /// Passed whole to the announcement page opened by OnUseRule, which also reads its
        /// PrefabName and ScriptName.
        /// </summary>
        public UIOptionAnnounceButton.ButtonSetting ButtonSetting = new UIOptionAnnounceButton.ButtonSetting("755", "AnnouncementCommonPage", "OptionAnnouncement", new string[] { "756-1", "756-2", "756-3" });
        private GameCenterPlatform temp = new GameCenterPlatform();

        public void CloseClick() {
            base.Manager.Close();
        }

        public void OnUseRule()
        {
            // Opens the announcement page on a new GameObject with its own MenuPage at depth 10,
            // passing ButtonSetting as the page argument.
            GameObject pageObject = new GameObject();
            MenuPage page = pageObject.AddComponent<MenuPage>();
            page.Depth = 10;
            page.ChangeTo(this.ButtonSetting.PrefabName, this.ButtonSetting.ScriptName, new object[] { this.ButtonSetting });
        }

        protected void Start() {
            // The announcement button is wired once at Start, for the object's whole life, unlike
            // the handlers attached in OnTurnOn.
            EventDelegate.Add(this.AnnouncementButton.onClick, new EventDelegate.Callback(this.OnUseRule));
        }

        /// <summary>
        /// Counts the mediator's shared CountDown down by frame time while it is positive. On the
        /// frame it drops below zero the give-up RPC is sent and the page closes. If no player info
        /// exists at that moment, it returns without closing, and the now negative value keeps the
        /// countdown from firing again.
        /// </summary>
        protected void Update() {
            if (BasePlayerInfoMediator<MainUIMediator>.Instance.CountDown > 0f) {
                BasePlayerInfoMediator<MainUIMediator>.Instance.CountDown -= Time.deltaTime;
                if (BasePlayerInfoMediator<MainUIMediator>.Instance.CountDown < 0f) {
                    if (MainPlayerInfoComponent.Current == null || MainPlayerInfoComponent.Current.Info == null) {
                        return;
                    }
                    ClientPlugin.PlayerInfo info = MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;
                    info.SendRPCGiveUp();
                    base.Manager.Close();
                }
            }
        }

        /// <summary>
        /// Clears the callback so the mediator no longer calls into this destroyed page.
        /// </summary>
        private void OnDestroy() {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnGetNewDiamondTable = null;
        }

        /// <summary>
        /// Set when OnGetNewDiamondTable sends an inventory query and cleared by the success event,
        /// so repeated table updates don't start overlapping queries.
        /// </summary>
        private bool _isQueryInventory;
        /// <summary>
        /// Product id of the purchase in progress, set by OnClick and consumed once the purchase
        /// succeeds.
        /// </summary>
        private string _purchaseID = string.Empty;

        protected override void OnTurnOff() {
            base.OnTurnOff();
            // Removal works because a new delegate on the same instance and method compares equal
            // to the one added in OnTurnOn.
            GoogleIABManager.billingSupportedEvent -= new Action(this.BillingSupportedEvent);
            GoogleIABManager.billingNotSupportedEvent -= new Action<string>(this.BillingNotSupportedEvent);
            GoogleIABManager.consumePurchaseSucceededEvent -= new Action<GooglePurchase>(this.ConsumePurchaseSucceededEvent);
            GoogleIABManager.consumePurchaseFailedEvent -= new Action<string>(this.ConsumePurchaseFailedEvent);
            GoogleIABManager.purchaseSucceededEvent -= new Action<GooglePurchase>(this.PurchaseSucceededEvent);
            GoogleIABManager.purchaseFailedEvent -= new Action<string, int>(this.PurchaseFailedEvent);
            GoogleIABManager.queryInventorySucceededEvent -= new Action<List<GooglePurchase>, List<GoogleSkuInfo>>(this.QueryInventorySucceededEvent);
            GoogleIABManager.queryInventoryFailedEvent -= new Action<string>(this.QueryInventoryFailedEvent);
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= new Action<string, string>(this.PurchaseCompleteAwaitingVerificationEvent);
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnDiamondClick -= new Action<GoogleSkuInfo>(this.OnClick);
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnGetNewDiamondTable -= new Action(this.OnGetNewDiamondTable);
            GoogleIAB.unbindService();
        }

        protected override void OnTurnOn() {
            base.OnTurnOn();
            this.Title.text = Localization.Get("757");
            this.UseRule.text = Localization.Get("755");

            // Drops any callbacks already on the mediator, so only this page's handler, added
            // below, answers OnGetNewDiamondTable.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnGetNewDiamondTable = null;

            GoogleIABManager.billingSupportedEvent += new Action(this.BillingSupportedEvent);
            GoogleIABManager.billingNotSupportedEvent += new Action<string>(this.BillingNotSupportedEvent);
            GoogleIABManager.consumePurchaseSucceededEvent += new Action<GooglePurchase>(this.ConsumePurchaseSucceededEvent);
            GoogleIABManager.consumePurchaseFailedEvent += new Action<string>(this.ConsumePurchaseFailedEvent);
            GoogleIABManager.purchaseSucceededEvent += new Action<GooglePurchase>(this.PurchaseSucceededEvent);
            GoogleIABManager.purchaseFailedEvent += new Action<string, int>(this.PurchaseFailedEvent);
            GoogleIABManager.queryInventorySucceededEvent += new Action<List<GooglePurchase>, List<GoogleSkuInfo>>(this.QueryInventorySucceededEvent);
            GoogleIABManager.queryInventoryFailedEvent += new Action<string>(this.QueryInventoryFailedEvent);
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += new Action<string, string>(this.PurchaseCompleteAwaitingVerificationEvent);
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnDiamondClick += new Action<GoogleSkuInfo>(this.OnClick);
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnGetNewDiamondTable += new Action(this.OnGetNewDiamondTable);
            
            // Handlers are attached first so that events raised once billing starts reach this
            // page.
            GoogleIAB.init(_key);
            BasePlayerInfoMediator<KakinMediator>.Instance.SendVersionCheck();
        }

        #region Event

        private void BillingSupportedEvent()
        {
            Debug.Log("[" + this + ".BillingSupportedEvent]");
            // Billing support triggers another version check, on top of the one sent from
            // OnTurnOn.
            BasePlayerInfoMediator<KakinMediator>.Instance.SendVersionCheck();
        }

        private void BillingNotSupportedEvent(string error)
        {
            Debug.Log("[" + this + ".BillingNotSupportedEvent] Error : " + error);
        }

        private void ConsumePurchaseSucceededEvent(GooglePurchase purchase)
        {
            Debug.Log("[" + this + ".ConsumePurchaseSucceededEvent] purchase : " + purchase);
        }

        private void ConsumePurchaseFailedEvent(string error)
        {
            Debug.Log("[" + this + ".ConsumePurchaseFailedEvent] Error : " + error);
        }

        private void PurchaseSucceededEvent(GooglePurchase purchase)
        {
            Debug.Log("[" + this + ".PurchaseSucceededEvent] purchase : " + purchase);
            // Consumes the product stored by OnClick, not the one carried in the event argument.
            GoogleIAB.consumeProduct(this._purchaseID);
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.KakinVerification);
        }

        private void PurchaseFailedEvent(string error, int index)
        {
            Debug.Log("[" + this + ".PurchaseFailedEvent] Error : " + error);
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.KakinVerification);
        }

        /// <summary>
        /// Keeps only SKUs whose productId is a key of ProductIDTimeGroup, consumes every purchase
        /// the store reports as owned, sorts with KaKinDiamondListComparer and hands the list to
        /// the populator. Clearing _isQueryInventory lets the next table update query again.
        /// </summary>
        private void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            Debug.Log("queryInventorySucceededEvent. total purchases: " + purchases.Count + ", total skus: " + skus.Count);
            Prime31.Utils.logObject(purchases);
            Prime31.Utils.logObject(skus);
            
            ArrayList skuInfo = new ArrayList();
            
            foreach (GoogleSkuInfo info in skus)
            {
                if (BasePlayerInfoMediator<MainUIMediator>.Instance.ProductIDTimeGroup.ContainsKey(info.productId))
                {
                    skuInfo.Add(info);
                }
            }

            foreach (GooglePurchase purchase in purchases)
            {
                GoogleIAB.consumeProduct(purchase.productId);
            }

            skuInfo.Sort(new KaKinDiamondListComparer());

            this.ItemPopulator.InitTableView(skuInfo);
            this._isQueryInventory = false;
        }

        private void QueryInventoryFailedEvent(string error)
        {
            Debug.Log("QueryInventoryFailedEvent. Error : " + error);
        }

        private void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
        {
            Debug.Log("GoogleIABManager:purchaseCompleteAwaitingVerificationEvent:  purchaseData: " + purchaseData + ", signature: " + signature);
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.KakinVerification);

            // _product stays null until OnClick has run, and then nothing is cached.
            if (this._product != null)
            {
                // Caches the product id, the raw purchase data and the SKU's price, with device
                // value 1, in KakinMediator.
                AddCacheData(_product.productId, purchaseData, _product.price, 1);
            }

            BasePlayerInfoMediator<KakinMediator>.Instance.AutoControllerBlockPanel();
        }

        #endregion

        #region Func

        /// <summary>
        /// Queries inventory for the lowercased AppleID of every DiamondTable row, logging the list
        /// first.
        /// </summary>
        private void SendQuery()
        {

            string[] skus = new string[BaseData<string, DiamondTable>.Data.Count];

            int index = 0;

            foreach (KeyValuePair<string, DiamondTable> item in BaseData<string, DiamondTable>.Data)
            {
                skus[index] = item.Value.AppleID.ToLower();
                index++;
            }

            string msg = "MySendList ";
            for (index = 0; index < skus.Length; index++)
            {
                msg = msg + skus[index] + " ";
            }

            Debug.Log(msg);

            // pass in an array of skus that you are intersted in
            GoogleIAB.queryInventory(skus); 

        }

        /// <summary>
        /// Starts a purchase only while KakinMediator holds no cached purchase data; otherwise the
        /// click does nothing. The product is kept for the verification event and its id for
        /// consumption after success.
        /// </summary>
        private void OnClick(GoogleSkuInfo product)
        {
            if (BasePlayerInfoMediator<KakinMediator>.Instance.IsCacheDataEmpty())
            {
                Debug.Log("PurchaseItem "+ product.productId);
                this._product = product;
                this._purchaseID = product.productId;
                GoogleIAB.purchaseProduct(this._purchaseID);

                BasePlayerInfoMediator<KakinMediator>.Instance.AutoControllerBlockPanel();
            }
        }

        /// <summary>
        /// Builds the SKU list from ProductIDTimeGroup keys that also exist in the DiamondTable
        /// data, so a product must appear in both to be queried.
        /// </summary>
        private void OnGetNewDiamondTable()
        {
            ArrayList list = new ArrayList();

            foreach (string str in BasePlayerInfoMediator<MainUIMediator>.Instance.ProductIDTimeGroup.Keys)
            {
                if (BaseData<string, DiamondTable>.Data.ContainsKey(str))
                {
                    list.Add(str);
                }
            }

            string[] skuArray = (string[]) list.ToArray(typeof(string));

            // A table update that arrives while a query is pending sends no new query, but still
            // logs the list through the chat error channel and closes the KakinVerification
            // blocking panel below.
            if (!this._isQueryInventory)
            {
                GoogleIAB.queryInventory(skuArray);
                this._isQueryInventory = true;
            }

            string msg = "MySendList ";
            for (int i = 0; i < skuArray.Length; i++)
            {
                msg = msg + skuArray[i] + " ";
            }
            BasePlayerInfoMediator<ChatMediator>.Instance.ChatError("[UIObjKaKinDiamondList.OnGetNewDiamondTable]" + msg);
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.KakinVerification);
        }

        private void AddCacheData(string productID, string data, string price, int device)
        {
            BasePlayerInfoMediator<KakinMediator>.Instance.AddKakinCacheData(new KakinCacheData(productID, data, price, device));
        }

        #endregion
    }
}
