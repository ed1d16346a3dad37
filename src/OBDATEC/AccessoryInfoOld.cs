/*
 * Drives an accessory detail panel. The TurnOn overloads fill in the name, icon, career icon,
 * level, enchant count, stars and combat attributes, plus the difference against whatever equip
 * sits in the same slot; they then show the Detail page and hand off to the base TurnOn. The
 * overload taking AccessoryInitParam picks a path depending on whether an item object exists, then
 * overrides the two buttons' visibility, click handlers and labels. _curItemID, _curEquip,
 * _curOperation and _curInfoUIType are shared state read later by OnEquipItemClicked,
 * OnInfoUpdate, OnClickedChangeUI and SetEnchantList, so a TurnOn call must come before any of
 * them.
 */
using UnityEngine;
using System;
using OBDATEC;
using OBDATEC.Protocol;
using OBDATEC.Common;

namespace OBDATEC
{
    /// <summary>
    /// 初始化参数
    /// </summary>
    public class AccessoryInitParam
    {
        /// <summary>
        /// 是否开启下个页签
        /// </summary>
        public bool IsOpenNextBtn;

        /// <summary>
        /// 是否开启前个页签
        /// </summary>
        public bool IsOpenPrevBtn;

        /// <summary>
        /// 下个页签的执行函数
        /// </summary>
        public EventDelegate.Callback NextBtnCallback;

        /// <summary>
        /// 前个页签的执行函数
        /// </summary>
        public EventDelegate.Callback PrevBtnCallback;

        /// <summary>
        /// 下个页签的名称
        /// </summary>
        public string NextBtnTitle;

        /// <summary>
        /// 前个页签的名称
        /// </summary>
        public string PrevBtnTitle;

        /// <summary>
        /// Clears every field so a reused parameter object carries no callbacks or titles from an
        /// earlier caller; empty titles are then skipped by TurnOn.
        /// </summary>
        public void Reset()
        {
            IsOpenNextBtn = false;
            IsOpenPrevBtn = false;

            NextBtnCallback = null;
            PrevBtnCallback = null;

            NextBtnTitle = string.Empty;
            PrevBtnTitle = string.Empty;
        }
    }

    public class AccessoryItemInfo : BaseItemInfoNew
    {
        /// <summary>
        /// Indexed by AccessoryInfoUIType cast to int; SetCurrentPage activates only the entry
        /// whose index equals that value.
        /// </summary>
        public GameObject[] Page;

        public GameObject EquippingLabel;               // 已穿戴标志

        public UILabel ItemLevel;                       // 装备等级

        public UISprite TypeIcon;                       // 类型图标

        public UILabel CurrentAndTatalEnhantStatus;     // 附魔当前和最大数

        public UILabel[] StatusName;                    // 属性名称

        public UILabel[] OriginalStatus;                // 原始值

        public UILabel[] RaiseStatus;                   // 增值

        public UILabel[] EnhantDescription;             // 当前附魔描述 支持3个(弃用，改成特化表现)

        public UILabel ButtonPageLabel;                 // 属性和附魔切换的文字
        public UILabel ButtonEquipLabel;                // 左边按钮1显示的字
        public UILabel ButtonDropLabel;                 // 右边按钮2显示的字

        public UIButton ButtonPage;                     // 属性和附魔切换

        public UIButton ButtonDrop;                     // 右边按钮2

        public UIButton ButtonEquip;                    // 左边按钮1

        public InfiniteListPopulator ItemPopulator;               // 附魔表

        public AccessroyItemInfoDetail AccessoryNewDetail;  // 调用，并显示附魔详细特化信息脚本

        public StarSetter ItemStarSetter;//如果用不到星星地方可以去除，获取装备数据
	
		private int _diffItemIDPre = -1;     // Compare T-1
		private int _diffItemIDNext = -1;    // Compare T+1

        private int _curItemID = 0;
        /// <summary>
        /// True when the current equip is worn; OnEquipItemClicked sends Off when true and On
        /// otherwise, and OnInfoUpdate refreshes it.
        /// </summary>
        private bool _curOperation = false; // 穿脱操作，基于当前操作装备
        private Protocol.Equip _curEquip;
        private AccessoryInfoUIType _curInfoUIType;

        /// <summary>
        /// 通用
        /// </summary>
        public void TurnOn(ItemBase item, int itemID, AccessoryInitParam initParam)
        {
            // A null item takes the ID-only path, which hides both buttons; the lines below then
            // set visibility from initParam, so initParam decides the final state in both
            // branches.
            if (item == null)
            {
                TurnOn(itemID, 0);
            }
            else
            {
                TurnOn(item);
                
            }

            // ButtonDrop acts as the "previous" button and ButtonEquip as the "next" button.
            ButtonDrop.gameObject.SetActive(initParam.IsOpenPrevBtn);
            ButtonEquip.gameObject.SetActive(initParam.IsOpenNextBtn);

            // Existing handlers are cleared only when a replacement callback is supplied;
            // otherwise whatever handlers the button already had stay attached.
            if (initParam.NextBtnCallback != null)
            {
                ButtonEquip.onClick.Clear();
                ButtonEquip.onClick.Add(new EventDelegate(initParam.NextBtnCallback));
            }
            if (initParam.PrevBtnCallback != null)
            {
                ButtonDrop.onClick.Clear();
                ButtonDrop.onClick.Add(new EventDelegate(initParam.PrevBtnCallback));
            }

            // An empty title keeps the text TurnOn already wrote; for example, after TurnOn(item)
            // ButtonDropLabel keeps Localization.Get("144").
            if (!string.IsNullOrEmpty(initParam.NextBtnTitle))
            {
                ButtonEquipLabel.text = initParam.NextBtnTitle;
            }

            if (!string.IsNullOrEmpty(initParam.PrevBtnTitle))
            {
                ButtonDropLabel.text = initParam.PrevBtnTitle;
            }
            //财产星星隐藏
            if (ItemStarSetter != null) //获取装备数据
            {
                ItemStarSetter.SetNonStar(itemID);
            }
        }

        public override void TurnOn(ItemBase item)
        {
            // Rejects null and non-Equip items before any field changes, so the panel keeps its
            // previous contents and base.TurnOn is not reached.
            if (!(item is Protocol.Equip))
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[AccessoryItemInfo.TurnOn] Invalid Item");
                return;
            }

            _curEquip = item as Protocol.Equip;
            _selectItemInfo = item;
            _curItemID = item.ItemID;
            _curInfoUIType = AccessoryInfoUIType.Detail;

            // Captured once here; OnInfoUpdate keeps it current afterwards.
            _curOperation = _curEquip.IsEquiping();

            // 名字
            ItemName.text = ItemDataUtility.GetItemName(item.ItemID);

            // 图标
            ItemIcon.spriteName = ItemDataUtility.GetIconSpriteName(item.ItemID);

            TypeIcon.spriteName = ItemDataUtility.GetCareerIcon(GetCareerType(item.ItemID));
            // 装备等级
            ItemLevel.text = ItemDataUtility.GetEquipLevelContent(_curEquip);

            // 附魔和总量
            CurrentAndTatalEnhantStatus.text = ItemDataUtility.GetEnhantCurrentAndTotalCountContent(_curEquip);

            // 切换按钮标签
            ButtonPageLabel.text = Localization.Get("848");

            // 下个页签和前个页签
            if (ButtonDrop != null)
            {
                // The drop button is shown only when IsDrop returns 1 and the equip is not worn;
                // for example, IsDrop 1 on a worn equip hides it, and IsDrop 0 hides it
                // regardless.
                UIUtility.ObjectSetActive(ButtonDrop.gameObject, ItemDataUtility.IsDrop(item.ItemID) == 1 ? _curOperation ? false : true : false);
            }

            // 已穿戴标志
            UIUtility.ObjectSetActive(EquippingLabel, _curEquip.IsEquiping());

            // 右边按钮2
            UIUtility.SetLabelText(ButtonDropLabel, Localization.Get("144"));


            // 星星控制
            ItemDataUtility.SetStar(ItemStars, ItemDataUtility.GetItemQuality(item.SrcType, item.ItemID));

            // 当前属性和原属性
            ItemDataUtility.SetCombatAttrData(_curEquip, StatusName, OriginalStatus);

            // 左边按钮1
            ItemDataUtility.SetButtonEquipLabel(_curOperation, ButtonEquipLabel);

            // 当前附魔信息
            SetEnchantInfo(_curItemID, _curEquip);

            // 差异属性
			SetUpDifferentValue(item.ItemID);

            // 当前界面显示控制
            SetCurrentPage(_curInfoUIType);
            //财产星星隐藏
            if (ItemStarSetter != null) //获取装备数据
            {
                ItemStarSetter.SetNonStar(_curItemID);
            }

            base.TurnOn(item);
        }

        /// <summary>
        /// ID-only view built from the EquipData and ReforgeData tables with no owned instance;
        /// unlike GetCareerType, these lookups do not check ContainsKey first.
        /// </summary>
        public override void TurnOn(int itemID, int count)
        {
            _curInfoUIType = AccessoryInfoUIType.Detail;
            _curItemID = itemID;
            ItemType itemType = ItemDataUtility.GetItemType(itemID);
            
            ItemName.text = ItemDataUtility.GetItemName(itemID);

            ItemIcon.spriteName = ItemDataUtility.GetIconSpriteName(itemID);

            TypeIcon.spriteName = ItemDataUtility.GetCareerIcon(GetCareerType(itemID));

            // Shows level 0 over the LevelLimit of the ReforgeData entry keyed by the equip's
            // ReforgeNum; for example, ReforgeNum 2 whose entry has LevelLimit 30 gives "Lv.0/30".
            ItemLevel.text = "Lv.0" + "/" + BaseData<int,ReforgeData>.Data[BaseData<int, EquipData>.Data[itemID].ReforgeNum].LevelLimit;

            // Counts 1 enchant if EnchantInitID is nonzero and 0 otherwise, over EnchantNum; for
            // example, EnchantInitID 0 with EnchantNum 3 gives "0/3".
            CurrentAndTatalEnhantStatus.text = (BaseData<int, EquipData>.Data[itemID].EnchantInitID == 0 ? "0" : "1") + "/" + BaseData<int, EquipData>.Data[itemID].EnchantNum;


            ButtonPageLabel.text = Localization.Get("848");

            ButtonEquip.gameObject.SetActive(false);
            ButtonDrop.gameObject.SetActive(false);
            EquippingLabel.SetActive(false);

            ItemDataUtility.SetStar(ItemStars, ItemDataUtility.GetItemQuality(itemType, itemID));

            ItemDataUtility.SetCombatAttrData(BaseData<int, EquipData>.Data[itemID], StatusName, OriginalStatus);

            // With no owned equip there is nothing to compare against, so every increase label is
            // hidden.
            for (int i =0; i < RaiseStatus.Length; i++)
            {
                RaiseStatus[i].gameObject.SetActive(false);
            }

            // Passing a null equip makes SetEnchantInfo build the description from the item ID
            // alone.
            SetEnchantInfo(itemID, null);

            SetCurrentPage(_curInfoUIType);
            //财产星星隐藏
            if (ItemStarSetter != null) //获取装备数据
            {
                ItemStarSetter.SetNonStar(itemID);
            }

            base.TurnOn(itemID, count);
        }

        /// <summary>
        /// Unlike TurnOn(item), this variant also writes the item into MainUIMediator.SelectItem,
        /// so other readers of the selection see it. It hides both buttons, and the component
        /// checks use Unity's bool conversion, which skips missing or destroyed references.
        /// </summary>
        public override void TurnOn(ItemBase item, bool setButton, bool isSetUpDiff = true)
        {
            if (!(item is Protocol.Equip))
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[AccessoryItemInfo.TurnOn] Invalid Item");
                return;
            }
            
            BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem = item;
            _selectItemInfo = item;
            _curItemID = item.ItemID;
            _curEquip = item as Protocol.Equip;
            _curInfoUIType = AccessoryInfoUIType.Detail;

            _curOperation = _curEquip.IsEquiping();

            ItemName.text = ItemDataUtility.GetItemName(item.ItemID);

            ItemIcon.spriteName = ItemDataUtility.GetIconSpriteName(item.ItemID);

            TypeIcon.spriteName = ItemDataUtility.GetCareerIcon(GetCareerType(item.ItemID));

            ItemLevel.text = ItemDataUtility.GetEquipLevelContent(_curEquip);

            CurrentAndTatalEnhantStatus.text = ItemDataUtility.GetEnhantCurrentAndTotalCountContent(_curEquip);

            EquippingLabel.SetActive(_curEquip.IsEquiping());

            ItemDataUtility.SetStar(ItemStars, ItemDataUtility.GetItemQuality(item.SrcType, item.ItemID));

            ItemDataUtility.SetCombatAttrData(_curEquip, StatusName, OriginalStatus);

            if (ButtonEquip)
            {
                ButtonEquip.gameObject.SetActive(false);
            }

            if (ButtonPageLabel)
            {
                ButtonPageLabel.text = Localization.Get("848");
            }

            if (ButtonDrop)
            {
                ButtonDrop.gameObject.SetActive(false);
            }

            // Passing false skips the comparison, leaving RaiseStatus showing whatever was set
            // before.
            if (isSetUpDiff)
            {
                SetUpDifferentValue(item.ItemID);
            }

            SetEnchantInfo(_curItemID, _curEquip);

            // 当前界面显示控制
            SetCurrentPage(_curInfoUIType);
            //财产星星隐藏
            if (ItemStarSetter != null) //获取装备数据
            {
                ItemStarSetter.SetNonStar(_curItemID);
            }

            base.TurnOn(item, setButton, isSetUpDiff);
        }

        /// <summary>
        /// 财产修改
        /// </summary>
        /// <param name="itemID"></param>
        /// <param name="count"></param>
        /// <param name="localString"></param>
        public override void TurnOn(int itemID, int count, string localString)
        {
            // localString is ignored; the call behaves exactly like TurnOn(itemID, count).
            TurnOn(itemID,count);
        }

        /// <summary>
        /// Reactivates both buttons before closing so the next opening starts from visible buttons,
        /// unless a TurnOn variant hides them again.
        /// </summary>
        public override void TurnOff()
        {
            if (ButtonEquip != null)
            {
                ButtonEquip.gameObject.SetActive(true);
            }

            if (ButtonDrop != null)
            {
                ButtonDrop.gameObject.SetActive(true);
            }

            if (AccessoryNewDetail != null)
            {
                AccessoryNewDetail.TurnOff();
            }
            

            base.TurnOff();
        }

        /// <summary>
        /// StackableInfoData closes this panel, while AccessoryInfoData refreshes the worn state,
        /// marker, drop button and equip label; the base handler runs in every case.
        /// </summary>
        public override void OnInfoUpdate(BaseItemInfoData infoData)
        {
            if (infoData is StackableInfoData)
            {
                TurnOff();
            }
            else if(infoData is AccessoryInfoData)
            {
                var data = infoData as AccessoryInfoData;
                _curOperation = data.IsEquipping;
                EquippingLabel.SetActive(data.IsEquipping);
                // The button is visible only when IsUpdateDropBtn is true, IsDrop returns 1 and
                // the equip is not worn; if any of the three fails, it is hidden.
                ButtonDrop.gameObject.SetActive(data.IsUpdateDropBtn ? ItemDataUtility.IsDrop(_curItemID) == 1 ? _curOperation ? false : true : false : false);
                ItemDataUtility.SetButtonEquipLabel(data.IsEquipping, ButtonEquipLabel);
            }
            base.OnInfoUpdate(infoData);
        }

        /// <summary>
        /// 设置当前区域
        /// </summary>
        /// <param name="type"></param>
        public void SetCurrentPage(AccessoryInfoUIType type)
        {
            // For example, with two pages and a type value of 1, page 0 is hidden and page 1 is
            // shown; every Page entry must be assigned.
            for (int i = 0; i < Page.Length; i++)
            {
                Page[i].SetActive(i == (int)type ? true : false);
            }
        }

        /// <summary>
        /// 设置附魔列表
        /// </summary>
        public void SetEnchantList()
        {
            // Skips the fill when no item has been shown yet (_curItemID is 0 or less) or when the
            // populator is inactive in the hierarchy.
            if (_curItemID <= 0 || !ItemPopulator.gameObject.activeInHierarchy)
            {
                return;
            }
            ItemPopulator.InitTableView(ItemDataUtility.GetEnchantListOverview(_curItemID));
        }

        /// <summary>
        /// 操作装备占领装备位置
        /// </summary>
        public void OnEquipItemClicked()
        {
            BasePlayerInfoMediator<EquipMediator>.Instance.SendEquipOperation(_curOperation ? EquipOperation.Off : EquipOperation.On, _curEquip);
        }

        /// <summary>
        /// 详细页签和附魔页签切换
        /// </summary>
        public void OnClickedChangeUI()
        {
            // The label key is chosen from the page being left, before the toggle below changes
            // _curInfoUIType.
            ButtonPageLabel.text = Localization.Get(_curInfoUIType == AccessoryInfoUIType.Detail ? "143" : "848");
            // Detail switches to enum value 1 and any other page switches to 0, so only two pages
            // take part in the toggle.
            _curInfoUIType = (AccessoryInfoUIType)(_curInfoUIType == AccessoryInfoUIType.Detail ? 1 : 0);
            SetCurrentPage(_curInfoUIType);
            // The enchant list is rebuilt each time the Ability page opens, without
            // SetEnchantList's guards.
            if (_curInfoUIType == AccessoryInfoUIType.Ability) 
            ItemPopulator.InitTableView(ItemDataUtility.GetEnchantListOverview(_curItemID));
        }

        /// <summary>
        /// 计算出差异属性
        /// </summary>
        protected void SetUpDifferentValue(int itemID)
        {
            // Compares against the equip the EquipMediator reports for the same EquipPosType slot
            // as this item.
            EquipData curEquipData = BaseData<int, EquipData>.Data[itemID];
            Equip _equip = BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos((EquipPosType)curEquipData.EquipPosType);
            ItemDataUtility.SetCombatAttrDiff(_equip, _curEquip, RaiseStatus);
        }

        private int GetCareerType(int itemID)
        {
            // Returns 0 for item IDs missing from EquipData, so the career icon lookup gets 0
            // instead of a throw.
            return BaseData<int, EquipData>.Data.ContainsKey(itemID) ? BaseData<int, EquipData>.Data[itemID].CareerLimit : 0;
        }

        private void SetEnchantInfo(int itemID, Protocol.Equip equip)
        {
            // Wraps the detail panel call so it runs once after whichever description path is
            // taken; a missing AccessoryNewDetail just skips it.
            Action Fuc = () =>
            {
                if (AccessoryNewDetail != null)
                {
                    AccessoryNewDetail.TurnOn(itemID, equip, EnhantDescription);
                }
            };

            // A null equip uses the table data for itemID; otherwise the description comes from
            // _curEquip, which the callers pass in as equip.
            if (equip == null)
            {
                ItemDataUtility.SetEnhantInfo(EnhantDescription, itemID);
                Fuc();
                Fuc = null;
                return;
            }

            ItemDataUtility.SetEnhantInfo(EnhantDescription, _curEquip);
            Fuc();
            Fuc = null;
        }
    }
}
