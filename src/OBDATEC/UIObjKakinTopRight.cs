/*
 * Top-right corner of the Kakin page: it shows the player's exchange points and diamonds and holds
 * the close and diamond-purchase buttons. The labels are filled once in Start. After that they
 * change only through the diamond and exchange events subscribed in TurnOn, which the page reaches
 * through SetUp.
 */
using UnityEngine;

namespace OBDATEC
{
    public class UIObjKakinTopRight : MonoBehaviour
    {
        #region Public

        /// <summary>
        /// KakinPage
        /// </summary>
        public UIObjKakinPageUnite Owner;

        /// <summary>
        /// Kakin關閉按鈕
        /// </summary>
        public GameObject CloseObj;

        /// <summary>
        /// CP
        /// </summary>
        public UILabel CPLabel;

        /// <summary>
        /// 鑽石
        /// </summary>
        public UILabel DiamondLabel;

        /// <summary>
        /// 儲值按鈕
        /// </summary>
        public GameObject DiamondPlusButtom;

        #endregion

        #region ACMethod

        public void TurnOn()
        {
            // Both events route to the same Refresh, which rewrites both labels.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnDiamondUpdated += Refresh;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnExchangeUpdated += Refresh;
        }

        public void TurnOff()
        {
            // Runs on the close click and again from the page's DestroyAllRoot; removing a handler
            // that is no longer subscribed is a no-op.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnDiamondUpdated -= Refresh;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnExchangeUpdated -= Refresh;
        }

        public void SetUp()
        {
            TurnOn();
        }

        #endregion

        #region ACButtonMonitoring

        /// <summary>
        /// 點下關閉鈕
        /// </summary>
        public void OnCloseClick()
        {
            if (Owner != null)
            {
                // Unsubscribes before the page closes the group manager and destroys itself.
                TurnOff();
                Owner.CloseKakinPage();
            }
        }

        /// <summary>
        /// 點下購買免費鈕
        /// </summary>
        public void OnBuyMoneyClick()
        {
        }

        /// <summary>
        /// 點下購買鑽石鈕
        /// </summary>
        public void OnBuyDiamondClick()
        {            
            // Delegates entirely to the main UI mediator; nothing on this page changes here.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OpenDiamondMenu();
        }

        #endregion

        public void Refresh()
        {
            TopRightSetUp();
        }

        void Start()
        {
            // Missing references skip the initial label fill; the page itself is not destroyed.
            if (CheckPublicAvailability())
            {
                return;
            }
            TopRightSetUp();
        }

        /// <summary>
        /// 顯示Top右上資訊
        /// </summary>
        void TopRightSetUp()
        {
            // CPLabel shows the mediator's Exchange value; both values are read fresh on every
            // call.
            CPLabel.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Exchange.ToString();
            DiamondLabel.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Diamond.ToString();
        }

        bool CheckPublicAvailability()
        {
            if (Owner == null)
            {
                Debug.LogError("[UIObjKakinTopRight.CheckPublicAvailability] Owner is null. gameObject.name: " + this.gameObject.name);
                return true;
            }

            if (CloseObj == null)
            {
                Debug.LogError("[UIObjKakinTopRight.CheckPublicAvailability] CloseObj is null. gameObject.name: " + this.gameObject.name);
                return true;
            }

            if (CPLabel == null)
            {
                Debug.LogError("[UIObjKakinTopRight.CheckPublicAvailability] CPLabel is null. gameObject.name: " + this.gameObject.name);
                return true;
            }

            if (DiamondLabel == null)
            {
                Debug.LogError("[UIObjKakinTopRight.CheckPublicAvailability] DiamondLabel is null. gameObject.name: " + this.gameObject.name);
                return true;
            }

            if (DiamondPlusButtom == null)
            {
                Debug.LogError("[UIObjKakinTopRight.CheckPublicAvailability] DiamondPlusButtom is null. gameObject.name: " + this.gameObject.name);
                return true;
            }
            return false;
        }
    }
}
