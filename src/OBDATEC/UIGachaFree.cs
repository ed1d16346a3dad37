/*
 * Drives the free-draw panel for one mall entry. ButtomSetUp activates the panel, stores the entry
 * and sets the title and description from localization keys. It then loads an ad prefab under the
 * AD child and points that prefab's slideshow at the entry's banner group. OnFreeRound opens a
 * two-button confirmation when the backpack has room, and OnShowContentList opens the item list
 * for the entry.
 */
using UnityEngine;
using OBDATEC;

namespace OBDATEC
{
    public class UIGachaFree : MonoBehaviour
    {
        private const string _coinSpriteName = "iconUI_coin";

        public GameObject FreeBtn;
        public GameObject GifeBtn;
        public UILabel OneRoundLabel;
        public GameObject ContentBtn;
        public UILabel TitleLabel;
        public UILabel InfoLabel;
        public UITexture CampainBanner;
        public UIObjKakinRight Owner;

        private OBDATEC.ClientPlugin.MallTableList _kakinData;
        private Texture2D _bannerTexture;
        private GameObject _adobject;

        public void OnFreeRound()
        {
            // Free space is the capacity minus the count of BackPack items; at least one free slot
            // is needed, otherwise a backpack-full system message is sent.
            if (BasePlayerInfoMediator<ContainerMediator>.Instance.BaggageNum - BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemCount("BackPack") >= 1)
            {
                // The entry goes into KakinUtility before the dialog opens, where the OK handler
                // passed to it can reach it.
                KakinUtility.KakinData = _kakinData;
                Message2ButtonManager.Instance.Init("652", "666", KakinUtility.OKButton, Localization.Get(_kakinData.GoodsNameID));
            }
            else
            {
                MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.BackPackNotEnough);
            }

        }

        public void OnShowContentList()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.StrengNeedMoney = _kakinData.ID;
            ItemList.ItemListInfo listInfo = new ItemList.ItemListInfo(_kakinData.ID);
            ItemList.Instance.Init(listInfo);
        }

        public void ButtomSetUp(OBDATEC.ClientPlugin.MallTableList kakinMachineData, Texture2D bannerTexture  = null )
        {

            this.gameObject.SetActive(true);

            _bannerTexture = bannerTexture;
            _kakinData = kakinMachineData;
            ButtomSpriteSetUp();
            ButtomTextSetUp();
            BannerSetUp();

        }

        private void ButtomSpriteSetUp()
        {
        }

        private void ButtomTextSetUp()
        {
            InfoLabel.text = Localization.Get(_kakinData.DescriptionRuleID);
            TitleLabel.text = Localization.Get(_kakinData.GoodsNameID);
        }

        private void BannerSetUp()
        {
            // An earlier ad instance is destroyed first, so calling ButtomSetUp again replaces the
            // ad.
            if (_adobject != null)
            {
                OBDATEC.UIPrefabManager.Instance.DestroyPrefabObj(_adobject);
            }

            // The list stays empty; the callback uses only the loaded object.
            System.Collections.Generic.List<object> paraObj = new System.Collections.Generic.List<object>();

            StartCoroutine(OBDATEC.UIPrefabManager.Instance.InstancePrefabAsync(gameObject, GetBannerCallback, paraObj, "ResourcesAB/CommonUINew/KakinpageFreeAD", transform.Find("AD").gameObject, true));
        }

        private void GetBannerCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
        {
            if (downloadedGameObject == null)
            {
                Debug.LogError("[UIObjMainAD.GetBannerCallback] downloadedGameObject is null. GameOblect : " + gameObject.name);
                return;
            }
            _adobject = downloadedGameObject;
            int groupId;
            UISliderShow tempSlideShow = _adobject.GetComponent<UISliderShow>();
            try
            {
                // Banner must parse as an integer: "12" makes the slideshow show only group 12.
                // Text that fails to parse throws, and the catch then disables the slideshow.
                groupId = int.Parse(_kakinData.Banner);
                tempSlideShow.CurrentBannerGroupList.Clear();
                tempSlideShow.CurrentBannerGroupList.Add(groupId);
            }
            catch
            {
                tempSlideShow.enabled = false;
                Debug.LogError("[UIGachaPay.GetBannerCallback] please check 70000000_Shoppingmall.xls");
            }

        }
    }
}
