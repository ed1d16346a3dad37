/*
 * One cell in the store grid, filled from the current store's StoreData entry and the item's
 * UsableItemData. Refresh hides the cell for -1, fills name, quality, icon and discounted price
 * for an id the store sells, and clears the fields for any other id. Clicking the cell reports its
 * id to StoreMediator.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Common;


namespace OBDATEC
{
    public class UIObjStoreItemCell : MonoBehaviour
    {
        private const int MinQuality = 1;
        private const int MaxQuality = 5;
    
        public UISprite     NewlyMark;
        public UILabel      QualityInfo;
        public UILabel      ItemName;
        public UILabel      ItemCount;
        public UISprite     ItemIcon;
        public UISprite     CoinMark;
        public UILabel      Price;
    
        private int         _itemID;
    
        public int ItemID
        {
            get
            {
                return _itemID;
            }
        }
        
        public void Refresh(int itemID)
        {
            Dictionary<int, StoreData> store = StoreData.DataDict[BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore];
            
            // -1 clears and hides the cell, while an id the store does not sell is cleared but
            // keeps the cell's current active state.
            if(itemID == -1)
            {
                HideItemButton();
                return;
            }
                
            if(StoreData.DataDict[BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore].ContainsKey(itemID))
            {
                StoreData currentUsableItemSaleData = StoreData.DataDict[BasePlayerInfoMediator<StoreMediator>.Instance.CurrentStore][itemID];

                
                // The id comes from the sale record, and the UsableItemData lookups below need an
                // entry for it.
                _itemID = currentUsableItemSaleData.ItemID;
                ItemName.text = Localization.Get("N" + _itemID.ToString());
                ItemCount.gameObject.SetActive(false);
                SetQuality(BaseData<int, UsableItemData>.Data[_itemID].Quality);
                
                ItemIcon.spriteName = BaseData<int, UsableItemData>.Data[_itemID].Icon.ToString();
                Price.text = MainPlayerInfoComponent.Current.SetPriceTextAfterDiscount(currentUsableItemSaleData.MoneyVal);
        
                gameObject.SetActive(true);
                UIAtlasLoader.LoadAtlas(ItemID, ItemIcon, this);
            }
            else
            {
                ClearItemButton();
            }
        }
        
        protected virtual void OnEnable()
        {
        
        }
        
        protected virtual void OnDisable()
        {
        
        }
    
        
        /// <summary>
        /// NGUI sends OnClick as a message to the clicked object, which is how this private method
        /// gets called.
        /// </summary>
        private void OnClick()
        {
            BasePlayerInfoMediator<StoreMediator>.Instance.SelectItemInStore(_itemID);
        }
        
        /// <summary>
        /// Qualities outside 1 to 5 hide the label; inside that range a star is prefixed, so 3
        /// becomes "★3".
        /// </summary>
        private void SetQuality(int quality) 
        {
            if(quality < MinQuality || quality > MaxQuality)
                QualityInfo.gameObject.SetActive(false);
            else
            {
                QualityInfo.gameObject.SetActive(true);
                QualityInfo.text = '★' + quality.ToString();
            }
        }
        
        private void HideItemButton()
        {
            ClearItemButton();
            
            gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Resets the id to 0 and shows the minimum quality star instead of hiding the quality
        /// label.
        /// </summary>
        private void ClearItemButton() 
        {
            _itemID = 0;
            NewlyMark.gameObject.SetActive(false);
            SetQuality(MinQuality);
            ItemName.text = string.Empty;
            ItemCount.text = "-";
            ItemIcon.spriteName = string.Empty;
            Price.text = string.Empty;	
        }
    }
}
