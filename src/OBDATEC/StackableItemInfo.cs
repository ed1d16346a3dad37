/*
 * Fills the stackable-item slide-out panel and keeps its use, drop and shortcut-set buttons in
 * step with the skill mediator. Each TurnOn overload writes the name, description, icons, stars
 * and count, chooses which buttons to show, reads the item's cooldown, and then calls the base
 * TurnOn to show the panel. For usable items it subscribes to SkillMediator's item-slot events,
 * which rebuild the set button and the equipping icon while the panel is open; TurnOff, which
 * OnDisable also calls, unsubscribes them. OnInfoUpdate refreshes the count after a use or drop,
 * and Update drains the cooldown into the background fill.
 */
using System;
using UnityEngine;
using CDTime;
using OBDATEC.Common;
using OBDATEC.Protocol;
using Common;

namespace OBDATEC
{
    /// <summary>
    /// 可堆疊滑出UI行為方法
    /// </summary>
    public class StackableItemInfo : BaseItemInfoNew
    {
        #region Variable
        /// <summary>
        /// Flag values compared with table fields. A field equal to IsBinding turns on the drop
        /// button, the green shortcut label or the use button. IsMoveToShortCut equal to NonBinding
        /// hides the set button.
        /// </summary>
        private const int IsBinding = 1;
        private const int NonBinding = 2;

        public GameObject           EquippingIcon;
        public UILabel              ItemStack;
        public UILabel              ItemDescription;
        public UILabel              ItemTransacation;
        public UILabel              ItemInShortCut;
        public UILabel              ButtonSetLabel;
        public UISprite             BGSprite;
        public UISprite             ItemTypeIcon;
        public UIButton             ButtonUse;
        public UIButton             ButtonDrop;
        public UIButton             ButtonSet;

        /// <summary>
        /// _maxCD is the full cooldown in seconds and _cdtime the time remaining; Update counts
        /// _cdtime down, and OnUseItemClicked acts only once it is zero or less.
        /// </summary>
        private float               _maxCD;
        private float               _cdtime;
        /// <summary>
        /// Localization key placed before the stack count. The three-argument TurnOn replaces it,
        /// and the new key stays for later opens of this panel.
        /// </summary>
        private string              _statusKey = "225";
        #endregion

        /// <summary>
        /// 道具資訊
        /// </summary>
        public override void TurnOn(ItemBase item)
        {
            // base.TurnOn at the end stores the same item again through SetSelectItem.
            _selectItemInfo = item;

            ItemStack.text = Localization.Get(_statusKey) + " " + ItemDataUtility.GetItemStatus(item);

            FlushContent(item.ItemID);

            ItemDataUtility.SetBindSetting(item, ItemTransacation);

            // Unusable items hide use and set, and usable ones configure both from their table
            // row. An ID found in neither table leaves both buttons as they were.
            if(BaseData<int, UnUsableItemData>.Data.ContainsKey(item.ItemID))
            {
                ButtonSet.gameObject.SetActive(false);
                ButtonUse.gameObject.SetActive(false);
            }
            else if(BaseData<int, UsableItemData>.Data.ContainsKey(item.ItemID))
            {
                SetButtonDisplay(BaseData<int, UsableItemData>.Data[item.ItemID]);

                // Only usable items subscribe. A TurnOn on the open panel (pressed again, or after a
                // use) removes the last subscription first, so the one TurnOff unsubscribes it;
                // removing a delegate that was never added has no effect.
                BasePlayerInfoMediator<SkillMediator>.Instance.OnItemSlotChangedCallback -= OnSlotChange;
                BasePlayerInfoMediator<SkillMediator>.Instance.OnItemSlotPosChangedCallback -= OnSlotItemPosChange;
                BasePlayerInfoMediator<SkillMediator>.Instance.OnItemSlotChangedCallback += OnSlotChange;
                BasePlayerInfoMediator<SkillMediator>.Instance.OnItemSlotPosChangedCallback += OnSlotItemPosChange;
            }
            EquippingIcon.SetActive(BasePlayerInfoMediator<SkillMediator>.Instance.IsEquippingItem(item.ItemID, item.Container.ContainerPos));
            // Overrides any ButtonDrop state set by SetButtonDisplay above: drop shows only when
            // the drop flag equals IsBinding and the item is not equipped in a slot.
            ButtonDrop.gameObject.SetActive(ItemDataUtility.IsDrop(item.ItemID) == IsBinding && !BasePlayerInfoMediator<SkillMediator>.Instance.IsEquippingItem(item.ItemID, item.Container.ContainerPos));
            // Runs last before the base call so that a zero cooldown can still hide the use button
            // chosen above.
            SetButtonCDTime(item.ItemID);
            
            base.TurnOn(item);
        }

        /// <summary>
        /// 可堆疊滑出UI接收必要資訊
        /// </summary>
        public override void TurnOn(int itemID, int count)
        {
            ItemStack.text = Localization.Get(_statusKey) + " " + count;

            FlushContent(itemID);

            // Opened by ID and count only, with no item instance to act on, so all action buttons,
            // the trade label and the equipping icon are hidden.
            ItemTransacation.gameObject.SetActive(false);
            ButtonSet.gameObject.SetActive(false);
            ButtonUse.gameObject.SetActive(false);
            ButtonDrop.gameObject.SetActive(false);
            EquippingIcon.SetActive(false);

            SetButtonCDTime(itemID);
            
            base.TurnOn(itemID, count);
        }

        public override void TurnOn(int itemID, int count, string localString)
        {
            _statusKey = localString;
            TurnOn(itemID, count);
        }

        /// <summary>
        /// 可堆疊滑出UI接收必要資訊, setButton以及isSetUpDiff此類別不使用, 故無作用
        /// </summary>
        public override void TurnOn(ItemBase item, bool setButton, bool isSetUpDiff)
        {
            // Fills the fields itself instead of through FlushContent, and always uses key "225"
            // for the stack label, ignoring _statusKey.
            int itemID = item.ItemID;
            ItemType itemType = ItemDataUtility.GetItemType(itemID);

            ItemName.text = ItemDataUtility.GetItemName(itemID);
            ItemStack.text = Localization.Get("225") + " " + ItemDataUtility.GetItemStatus(item);
            ItemDescription.text = ItemDataUtility.GetItemDescription(itemID);

            ItemIcon.spriteName = ItemDataUtility.GetIconSpriteName(itemID);
            ItemTypeIcon.spriteName = ItemDataUtility.GetTypeIconSpriteName(_currentFilterUIType, itemType, ItemFilterType.All, itemID);

            ItemDataUtility.SetStar(ItemStars, ItemDataUtility.GetItemQuality(itemType, itemID));

            ItemTransacation.gameObject.SetActive(false);
            ButtonUse.gameObject.SetActive(false);
            ButtonSet.gameObject.SetActive(false);
            ButtonDrop.gameObject.SetActive(false);

            SetButtonCDTime(itemID);
            SetShortCutInfo(itemID);

            base.TurnOn(item, setButton, isSetUpDiff);
        }

        /// <summary>
        /// 關閉UI, 移除外部動作
        /// </summary>
        public override void TurnOff()
        {
            // Unsubscribes every time it is called, which lets OnDisable reuse it for panels
            // hidden without a TurnOff.
            BasePlayerInfoMediator<SkillMediator>.Instance.OnItemSlotChangedCallback -= OnSlotChange;
            BasePlayerInfoMediator<SkillMediator>.Instance.OnItemSlotPosChangedCallback -= OnSlotItemPosChange;
            
            base.TurnOff();
        }

        /// <summary>
        /// 使用道具或丟棄道具後callback
        /// </summary>
        public override void OnInfoUpdate(BaseItemInfoData infoData)
        {
            // After a drop the panel simply closes, and infoData is not read.
            if(ItemButtonUtility.CurrentClickedType == ClickedType.DropItem)
            {
                TurnOff();
                return;
            }

            if(!(infoData is StackableInfoData))
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[StackableItemInfo.OnInfoUpdate] Invalid infoData");
                return;
            }

            StackableInfoData data = infoData as StackableInfoData;
            // The count clamps at zero: ItemNum 5 with DropNum 2 shows 3, and DropNum 7 shows 0.
            int itemNum = (data.DropNum >= data.ItemNum) ? 0 : (data.ItemNum - data.DropNum);

            ItemStack.text = itemNum.ToString();
            // Restarts the cooldown at its full length after a use.
            _cdtime = _maxCD;

            //設置使用按鈕
            if(itemNum == 0)
            {
                ButtonUse.gameObject.SetActive(false);
                ButtonDrop.gameObject.SetActive(false);
            }

            base.OnInfoUpdate(infoData);
        }

        /// <summary>
        /// 於商城開啟時, 使用此方法收包點出的UI
        /// </summary>
        public void TurnOnShop(int itemID, int count)
        {
            ItemStack.text = Localization.Get(_statusKey) + " " + count;

            FlushContent(itemID);
            ShowItemBinding(itemID);

            // Shop mode shows use and drop, and takes the binding label from the item table rather
            // than from an item instance.
            ButtonUse.gameObject.SetActive(true);
            ButtonDrop.gameObject.SetActive(true);
            
            // The base ignores the count of 0; this overload does not set _selectItemInfo.
            base.TurnOn(itemID, 0);
        }
        #region Button Function
        public void OnUseItemClicked()
        {
            // Clicks are ignored while the cooldown is running.
            if(_cdtime <= 0)
            {
                ItemButtonUtility.OnUseItemClicked(_selectItemInfo, _maxCD, ClickedType.UseItem);
            }
        }

        /// <summary>
        /// 快捷欄設置道具
        /// </summary>
        public void OnSetPotionClicked()
        {
            // The slot index is the item's potion type cast to int; the item ID and container
            // position identify which stack to place there.
            BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeItemSlot((int)ItemDataUtility.GetPotionType(_selectItemInfo.ItemID), _selectItemInfo.ItemID, _selectItemInfo.Container.ContainerPos);
        }

        /// <summary>
        /// 快捷欄替換道具
        /// </summary>
        public void OnUnsetPotionClicked()
        {
            // Sends 0 as the item ID for this potion-type slot.
            BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeItemSlot((int)ItemDataUtility.GetPotionType(_selectItemInfo.ItemID), 0, _selectItemInfo.Container.ContainerPos);
        }
        #endregion
        #region Event Callback
        /// <summary>
        /// The button's handlers are cleared before one is added so that clicks do not stack; the
        /// check uses the selected item, not the event's itemID.
        /// </summary>
        private void OnSlotChange(int slot, int itemID)
        {
            ButtonSet.onClick.Clear();
            SetButtonEventAndLabel(slot, _selectItemInfo.ItemID);
        }

        private void OnSlotItemPosChange(int itemID, int itemPos, int itemPosPrev)
        {
            // The equipping icon shows only when the slot now holds this exact item at this
            // container position.
            EquippingIcon.SetActive(_selectItemInfo.ItemID == itemID && _selectItemInfo.Container.ContainerPos == itemPos);
        }
        #endregion
        #region Private Function
        /// <summary>
        /// 當UI可見但場景中途關閉時, 記得移除外部Callback
        /// </summary>
        protected void OnDisable()
        {
            // Runs TurnOff in full, so with a tween it also removes the UIStateRecorder entry and
            // plays the close tween.
            TurnOff();
        }

        private void Update()
        {
            // Counts down by frame time and mirrors the remaining share into the background fill:
            // 3 s left of 10 gives 0.3.
            if(_cdtime > 0)
            {
                _cdtime -= Time.deltaTime;

                if(BGSprite != null)
                {
                    BGSprite.fillAmount = _cdtime / _maxCD;
                }
            }
        }

        private void SetShortCutInfo(int itemID)
        {
            //是否可設置為快捷欄
            if(ItemDataUtility.IsInShortCut(itemID) == IsBinding)
            {
                ItemInShortCut.text = Localization.Get("852");
                ItemInShortCut.color = Color.green;
            }
            else
            {
                ItemInShortCut.text = Localization.Get("853");
                ItemInShortCut.color = Color.red;
            }
            ItemInShortCut.text = ItemInShortCut.text.Trim();   //2015-03-13自動排版系統會讓錨點改變, 目前Label和BUTTON皆使用錨點置中, 故自行處理
        }

        private void SetButtonDisplay(UsableItemData itemData)
        {
            ButtonUse.gameObject.SetActive((itemData.IsUseAtStorageOrKnapsack == IsBinding) ? true : false);
            ButtonSet.gameObject.SetActive(true);

            //無設置為快捷欄道具時
            if(itemData.IsMoveToShortCut == NonBinding)
            {
                ButtonSet.gameObject.SetActive(false);
                return;
            }

            //快捷欄設置或替換道具
            if(ItemDataUtility.GetPotionType(itemData.ID) == PotionType.Error)
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[StackableItemInfo.SetButtonDisplay] Invalid PotionType");
                return;
            }

            // Cleared first because SetButtonEventAndLabel adds a handler rather than replacing
            // one.
            ButtonSet.onClick.Clear();
            SetButtonEventAndLabel((int)ItemDataUtility.GetPotionType(itemData.ID), itemData.ID);
        }

        private void SetButtonEventAndLabel(int slot, int itemID)
        {
            int item        = BasePlayerInfoMediator<SkillMediator>.Instance.GetItemBySlot(slot);
            int itemPos     = BasePlayerInfoMediator<SkillMediator>.Instance.GetItemSlotPosBySlot(slot);

            // The button offers unset only when the slot holds this exact stack, with the same ID
            // and container position; another stack of the same item counts as not set. While the
            // item is set, drop is hidden.
            if(item == itemID && _selectItemInfo.Container.ContainerPos == itemPos)
            {
                ButtonSetLabel.text = Localization.Get("142");
                ButtonSet.onClick.Add(new EventDelegate(OnUnsetPotionClicked));
                ButtonDrop.gameObject.SetActive(false);
            }
            else
            {
                ButtonSetLabel.text = Localization.Get("141");
                ButtonSet.onClick.Add(new EventDelegate(OnSetPotionClicked));
                ButtonDrop.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 設置道具CD時間
        /// </summary>
        private void SetButtonCDTime(int itemID)
        {
            if(!BaseData<int, UsableItemData>.Data.ContainsKey(itemID))
            {
                return;
            }

            int skillID     = BaseData<int, UsableItemData>.Data[itemID].SkillID;
            // The cooldown length comes from the item's skill CDTime, resolved against the equip
            // enchant table.
            _maxCD          = global::Common.SkillCommon.FindParam(BaseData<int, SkillDamageData>.Data[skillID].CDTime, BasePlayerInfoMediator<EquipMediator>.Instance.EnchantTable);
            // Remaining time is the last trigger plus the cooldown minus now: triggered 4 s ago
            // with a 10 s cooldown gives 6. With no record it is 0, and an expired trigger gives a
            // negative value that Update skips.
            _cdtime         = CDManager.GetSkillLastTime(skillID) == null ? 0 : (float)(CDManager.GetSkillLastTime(skillID).TriggerTime.AddSeconds(_maxCD) - DateTime.Now).TotalSeconds;

            // A zero cooldown hides the use button; otherwise the fill is set from the remaining
            // time straight away.
            if(_maxCD == 0)
            {
                ButtonUse.gameObject.SetActive(false);
            }
            else
            {
                BGSprite.fillAmount = (_maxCD == 0) ? 0 : _cdtime / _maxCD;
            }
        }

        /// <summary>
        /// Used by the ID-based openers; it sets everything except the count, the buttons and the
        /// binding label.
        /// </summary>
        private void FlushContent(int itemID)
        {
            ItemType itemType   = ItemDataUtility.GetItemType(itemID);

            ItemName.text = ItemDataUtility.GetItemName(itemID);
            ItemDescription.text = ItemDataUtility.GetItemDescription(itemID);
            ItemIcon.spriteName = ItemDataUtility.GetIconSpriteName(itemID);
            ItemTypeIcon.spriteName = ItemDataUtility.GetTypeIconSpriteName(_currentFilterUIType, itemType, ItemFilterType.All, itemID);

            ItemDataUtility.SetStar(ItemStars, ItemDataUtility.GetItemQuality(itemType, itemID));
            
            SetShortCutInfo(itemID);
        }

        private void ShowItemBinding(int itemID)
        {
            bool itemBinding    = false;
            bool binding        = false;

            // The usable table is checked first. ItemBound equal to 1 picks one key in red, and
            // any other value picks another in green; an ID found in neither table hides the
            // label.
            if(BaseData<int, UsableItemData>.Data.ContainsKey(itemID))
            {
                itemBinding = BaseData<int, UsableItemData>.Data[itemID].ItemBound == 1;
                binding     = true;
            }
            else if(BaseData<int, UnUsableItemData>.Data.ContainsKey(itemID))
            {
                itemBinding = BaseData<int, UnUsableItemData>.Data[itemID].ItemBound == 1;
                binding     = true;
            }

            if(binding)
            {
                if(itemBinding)
                {
                    ItemTransacation.text = Localization.Get("404");
                    ItemTransacation.color = Color.red;
                }
                else
                {
                    ItemTransacation.text = Localization.Get("403");
                    ItemTransacation.color = Color.green;
                }

                ItemTransacation.text = ItemTransacation.text.Trim();   //2015-03-13自動排版系統會讓錨點改變, 目前Label和BUTTON皆使用錨點置中, 故自行處理
                ItemTransacation.gameObject.SetActive(true);
            }
            else
            {
                ItemTransacation.gameObject.SetActive(false);
            }
        }
        #endregion
    }
}
