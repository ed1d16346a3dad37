/*
 * Shows the right-hand detail panel for the product selected in the left list. While turned on, it
 * listens to OnKaKinSelected. Each selection hides the pay, free and gift panels, passes the
 * record to one panel's ButtomSetUp and activates that panel. A null selection, sent on every
 * left-list refresh, leaves all three hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class UIObjKakinRight : MonoBehaviour
    {
        private enum CurrencyType
        {
            Free = 0,
            Diamond = 1,
            CoinPoint = 2,
        }

        #region Public

        /// <summary>
        /// KakinPage
        /// </summary>
        public UIObjKakinPageUnite Owner;

        /// <summary>
        /// 付費扭蛋
        /// </summary>
        public UIGachaPay GachaPay;

        /// <summary>
        /// 免費扭蛋
        /// </summary>
        public UIGachaFree GachaFree;

        /// <summary>
        /// 赠送商品
        /// </summary>
        public UIGachaGift GachaGift;
        public Dictionary<string, Object> BannerTexture = new Dictionary<string, Object>();

        [HideInInspector]
        /// <summary>
        /// 初始開啟商品
        /// </summary>
        public int CurrentInitMallNum = 20900600;

        #endregion

        /// <summary>
        /// The last non-null selection; BannerSetUp and BannerSetUpFromAssest route on it.
        /// </summary>
        private MallTableList _kakinData;


        #region ACMethod

        public void TurnOn()
        {
            SetEvents(true);
            // Starts with every panel hidden until a product is selected.
            SetInfoPage(null);
        }

        public void TurnOff()
        {
            // Only unsubscribes; the panels keep their current visibility.
            SetEvents(false);
        }

        public void SetUp()
        {
            TurnOn();
        }

        #endregion

        #region ACStated

        /// <summary>
        /// 右側顯示頁面
        /// </summary>
        /// <param name="kakinData"></param>
        public void SetInfoPage(MallTableList kakinData)
        {
            // Hiding all three first ensures at most one is visible afterwards.
            GachaPay.gameObject.SetActive(false);
            GachaFree.gameObject.SetActive(false);
            GachaGift.gameObject.SetActive(false);
            if (kakinData != null)
            {
                _kakinData = kakinData;
                // Free currency takes priority over Page, so a free record on page 2 shows
                // GachaFree, not GachaGift. A non-free record with a page other than 1 or 2 leaves
                // all panels hidden, though _kakinData is still replaced.
                if (_kakinData.CurrencyType == PlayerAccumulatePropBase.CoinType.Free)
                {
                    // The panel is configured before it is activated.
                    BannerSetUp();
                    GachaFree.gameObject.SetActive(true);
                }
                else if (_kakinData.Page == 1)
                {
                    BannerSetUp();
                    GachaPay.gameObject.SetActive(true);
                }
                else if (_kakinData.Page == 2)
                {
                    BannerSetUp();
                    GachaGift.gameObject.SetActive(true);
                }
            }
            else
            {
                GachaPay.gameObject.SetActive(false);
                GachaFree.gameObject.SetActive(false);
                GachaGift.gameObject.SetActive(false);
            }
        }

        #endregion

        void Start()
        {
            if (CheckPublicAvailability())
            {
                Owner.DestroyAllRoot();
            }
        }

        /// <summary>
        /// Returns true when Owner is set but GachaPay or GachaFree is missing; GachaGift is not
        /// checked. With no Owner, it destroys the page found by name and returns false.
        /// </summary>
        bool CheckPublicAvailability()
        { 
            if (Owner == null)
            {
                Debug.LogError("[UIObjKakinRight.CheckPublicAvailability] Owner is null. gameObject.name: " + this.gameObject.name);
                GameObject kakinPageRoot = GameObject.Find("KakinPageRoot");
                if (kakinPageRoot != null)
                {
                    kakinPageRoot.GetComponent<UIObjKakinPageUnite>().DestroyAllRoot();
                }
                else
                {
                    Debug.LogError("[UIObjKakinRight.CheckPublicAvailability] KakinPageRoot is null. gameObject.name: " + this.gameObject.name);
                }
                return false;
            }

            if (GachaPay == null)
            {
                Debug.LogError("[UIObjKakinRight.CheckPublicAvailability] GachaPayObj is null. gameObject.name: " + this.gameObject.name);
                return true;
            }

            if (GachaFree == null)
            {
                Debug.LogError("[UIObjKakinRight.CheckPublicAvailability] GachaFreeObj is null. gameObject.name: " + this.gameObject.name);
                return true;
            }
            return false;
        }

        #region ACMethod

        /// <summary>
        /// True adds SetInfoPage to OnKaKinSelected and false removes it; TurnOn and TurnOff must
        /// be paired, since two adds would run SetInfoPage twice per selection.
        /// </summary>
        void SetEvents(bool isConnect)
        {
            if (isConnect)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnKaKinSelected += SetInfoPage;
            }
            else
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnKaKinSelected -= SetInfoPage;
            }
        }

        #endregion

        #region InnerMethod

        /// <summary>
        /// KakinData取得圖檔名稱
        /// </summary>
        void BannerSetUp()
        {
            // Uses the same priority order as SetInfoPage and passes a null texture, so the panel
            // is set up before any banner image exists.
            if (_kakinData.CurrencyType == PlayerAccumulatePropBase.CoinType.Free)
            {
                GachaFree.ButtomSetUp(_kakinData, null);
            }
            else if (_kakinData.Page == 1)
            {
                GachaPay.ButtomSetUp(_kakinData, null);
            }
            else if (_kakinData.Page == 2)
            {
                GachaGift.ButtomSetUp(_kakinData, null);
            }
        }

        /// <summary>
        /// 將圖檔設定下去
        /// </summary>
        /// <param name="downloadedObj">圖檔</param>
        /// <param name="paraObj">BannerData的路徑名稱</param>
        void BannerSetUpFromAssest(Object downloadedObj, List<object> paraObj)
        {
            // A null object skips setup entirely; an object that is not a Texture2D reaches the
            // panel as null through the as cast.
            if (downloadedObj != null)
            {
                Texture2D texture = downloadedObj as Texture2D;
                if (_kakinData.CurrencyType == PlayerAccumulatePropBase.CoinType.Free)
                {
                    GachaFree.ButtomSetUp(_kakinData, texture);
                }
                else if (_kakinData.Page == 1)
                {
                    GachaPay.ButtomSetUp(_kakinData, texture);
                }
                else if (_kakinData.Page == 2)
                {
                    GachaGift.ButtomSetUp(_kakinData, texture);
                }
            }
        }

        #endregion
    }
}
