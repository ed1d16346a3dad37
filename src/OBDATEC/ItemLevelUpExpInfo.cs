/*
 * Fills the enhancement panel for the equipment chosen through MainUIMediator. ItemLevelUpExpInfo
 * shows the current and next level, the experience the current level needs, the experience already
 * held and the experience the chosen materials would add. ItemLevelUpMoneyInfo shows the player's
 * money and a cost for those materials. In each class, Init reads SelectItem, caches what it needs
 * and calls RefreshInfo. RefreshInfo can be called again by itself when the material selection
 * changes, because it rereads MaterialItemList and MaterialCountList from the mediator each time.
 * Both classes total the materials by the same per-type rules.
 */
using UnityEngine;
using System.Collections.Generic;


namespace OBDATEC
{
    public class ItemLevelUpExpInfo : MonoBehaviour
    {
        public UILabel NowLevelLabel;
        public GameObject Arrow;
        public UILabel NextLevelLabel;
        public UILabel ThisLevelExpNeedLabel;
        public UILabel ThisLevelExpNowLabel;
        public UILabel NeedtoNextLevelLabel;
        public UILabel GetExpLabel;
        public UISprite LevelExpBarSprite;
        public UILabel ThisLevelExpNeedLabelTitle;
        public UILabel GetExpNowLabelTitle;

        /// <summary>
        /// Init sets this only when the selection is equipment; null sends RefreshInfo down the
        /// empty-panel branch.
        /// </summary>
        private Protocol.Equip _equip = null;
        private int _level = 0;
        /// <summary>
        /// _quality and _expRef are assigned only for equipment selections and otherwise keep their
        /// earlier values, but RefreshInfo reads them only while _equip is non-null.
        /// </summary>
        private byte _quality = 0;
        /// <summary>
        /// Per-level experience requirements for the equipment's quality, indexed by enhance level.
        /// </summary>
        private List<long> _expRef;

	    public void Init ()
	    {
            // SelectItem is read only here, so a new selection shows up only after Init runs
            // again; RefreshInfo works from the cached fields.
            if (BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem is Protocol.Equip)
            {
                _equip = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem as Protocol.Equip;
                _level = _equip.EnhanceLevel;
                // The equipment's quality, looked up by ItemID in the equipment table, selects
                // which list of level requirements applies.
                _quality = (byte)Common.BaseData<int, Common.EquipData>.Data[_equip.ItemID].Quality;
                _expRef = Common.EquipExpData.DataDictExp[_quality];
            }
            else
            {
                _equip = null;
            }

            RefreshInfo();
	    }

        public void RefreshInfo()
        {
            // The two title labels are set on every refresh, whatever the selection.
            if (ThisLevelExpNeedLabelTitle != null)
            {
                ThisLevelExpNeedLabelTitle.text =  Localization.Get("688");
            }
            if (GetExpNowLabelTitle != null)
            {
                GetExpNowLabelTitle.text = Localization.Get("689");
            }
            // With no equipment the level texts are cleared, the arrow is hidden and the need and
            // current labels read 999 and 0; NeedtoNextLevelLabel, GetExpLabel and the bar keep
            // whatever they showed before.
            if (_equip == null)
            {
                if (NowLevelLabel != null)
                {
                    NowLevelLabel.text = string.Format("");
                }
                if (Arrow != null)
                {
                    Arrow.SetActive(false);
                }
                if (NextLevelLabel != null)
                {
                    NextLevelLabel.text = string.Format("");
                }
                long _ExpNeed = 999;
                long _expNow = 0;
                if (ThisLevelExpNeedLabel != null)
                {
                    ThisLevelExpNeedLabel.text = _ExpNeed.ToString();
                }
                if (ThisLevelExpNowLabel != null)
                {
                    ThisLevelExpNowLabel.text = _expNow.ToString();
                }
            }
            else
            {
                if (NowLevelLabel != null)
                {
                    // The current level comes from the value cached in Init, while the next-level
                    // text and the requirement lookup below read EnhanceLevel from the equipment
                    // on each refresh.
                    NowLevelLabel.text = string.Format("LV.{0}", _level.ToString());
                }
                // CanEquipLevelUp chooses between a next level with a progress bar and the
                // max-level display.
                if (BasePlayerInfoMediator<ContainerMediator>.Instance.CanEquipLevelUp(_equip))
                {
                    if (Arrow != null)
                    {
                        Arrow.SetActive(true);
                    }
                    if (NextLevelLabel != null)
                    {
                        NextLevelLabel.text = string.Format("LV.{0}", (_equip.EnhanceLevel + 1).ToString());
                    }
                    // The entry at index EnhanceLevel is the requirement for the current level; at
                    // level 3 with _expRef[3] = 200 and EnhanceExp = 50 the labels read 200, 50
                    // and 150 still needed, and the bar fills to 50 / 200 = 0.25.
                    long _ExpNeed = _expRef[_equip.EnhanceLevel];
                    long _expNow = _equip.EnhanceExp;
                    long _needExp = _ExpNeed - _expNow;
                    if (ThisLevelExpNeedLabel != null)
                    {
                        ThisLevelExpNeedLabel.text = _ExpNeed.ToString();
                    }
                    if (ThisLevelExpNowLabel != null)
                    {
                        ThisLevelExpNowLabel.text = _expNow.ToString();
                    }
                    if (NeedtoNextLevelLabel != null)
                    {
                        NeedtoNextLevelLabel.text = _needExp.ToString();
                    }
                    if (LevelExpBarSprite != null)
                    {
                        LevelExpBarSprite.fillAmount = (float)_expNow / (float)_ExpNeed;
                    }
                }
                else
                {
                    // At max level the need label shows "--" and the bar is full, while
                    // NeedtoNextLevelLabel is not written and keeps its previous text.
                    if (Arrow != null)
                    {
                        Arrow.SetActive(false);
                    }
                    if (NextLevelLabel != null)
                    {
                        NextLevelLabel.text = string.Format("(LV.MAX)");
                    }
                    long _expNow = _equip.EnhanceExp;
                    if (ThisLevelExpNeedLabel != null)
                    {
                        ThisLevelExpNeedLabel.text = "--";
                    }
                    if (ThisLevelExpNowLabel != null)
                    {
                        ThisLevelExpNowLabel.text = _expNow.ToString();
                    }
                    if (LevelExpBarSprite != null)
                    {
                        LevelExpBarSprite.fillAmount = 1;
                    }
                }

                // The material total is computed on both level branches, but only when equipment
                // is selected.
                long _totalAddExp = 0;

                // The test runs before the decrement, so the loop visits indices Count-1 down to
                // 0; with 3 materials it reads 2, 1, 0 and stops when the check sees 0.
                for (int _index = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count; _index-- > 0; )
                {
                    Protocol.ItemBase _item = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList[_index];
                    // MaterialCountList is read at the same index, so it must be at least as long
                    // as MaterialItemList.
                    int _count = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialCountList[_index];

                    switch (_item.SrcType)
                    {
                        case Protocol.ItemType.Equip:
                            {
                                // Equipment used as material adds one per-quality constant per
                                // entry, ignoring _count, and adds nothing if the "AccessoryEXP"
                                // constant or the item's equipment entry is missing; this local
                                // hides the _equip field inside the block.
                                Protocol.Equip _equip = _item as Protocol.Equip;
                                //如果是配件
                                if (Common.BaseData<string, Common.Constant>.Data.ContainsKey("AccessoryEXP")
                                    && Common.BaseData<int, Common.EquipData>.Data.ContainsKey(_equip.ItemID))
                                {
                                    // Qualities 1 to 5 pick Value01 to Value05, so a quality 3
                                    // item adds Value03; any other quality adds nothing.
                                    switch (Common.BaseData<int, Common.EquipData>.Data[_equip.ItemID].Quality)
                                    {
                                        case 1:
                                            _totalAddExp += Common.BaseData<string, Common.Constant>.Data["AccessoryEXP"].Value01;
                                            break;
                                        case 2:
                                            _totalAddExp += Common.BaseData<string, Common.Constant>.Data["AccessoryEXP"].Value02;
                                            break;
                                        case 3:
                                            _totalAddExp += Common.BaseData<string, Common.Constant>.Data["AccessoryEXP"].Value03;
                                            break;
                                        case 4:
                                            _totalAddExp += Common.BaseData<string, Common.Constant>.Data["AccessoryEXP"].Value04;
                                            break;
                                        case 5:
                                            _totalAddExp += Common.BaseData<string, Common.Constant>.Data["AccessoryEXP"].Value05;
                                            break;
                                    }
                                }
                            }
                            break;
                        case Protocol.ItemType.UsableItem:
                            {
                                Protocol.Item _item1 = _item as Protocol.Item;
                                // There is no ContainsKey check here, so the item's ID must exist
                                // in the usable item table.
                                long _exp = Common.BaseData<int, Common.UsableItemData>.Data[_item1.ItemID].EnhanceExp;
                                // The count is widened to long so the product is computed in 64
                                // bits; EnhanceExp 50 with count 4 adds 200.
                                long _count1 = _count;
                                _totalAddExp += (_exp * _count1);

                            }
                            break;
                        case Protocol.ItemType.UnUsableItem:
                            {
                                Protocol.UnUsableltem _item2 = _item as Protocol.UnUsableltem;
                                // Unusable items follow the same rule as usable ones, exp times
                                // count, using their own table.
                                long _exp = Common.BaseData<int, Common.UnUsableItemData>.Data[_item2.ItemID].EnhanceExp;
                                long _count2 = _count;
                                _totalAddExp += (_exp * _count2);
                            }
                            break;
                    }
                }

                if (GetExpLabel != null)
                {
                    GetExpLabel.text = _totalAddExp.ToString();
                }
            }
        }
    }
}

/// <summary>
/// Shows the player's money and the gold cost of the chosen materials, and stores that cost in
/// StrengNeedMoney. It is declared outside the namespace, so its own references carry the OBDATEC
/// prefix.
/// </summary>
public class ItemLevelUpMoneyInfo : MonoBehaviour
{
    public UILabel NeedMoneyLabel;
    public UILabel HaveMoneyLabel;

    /// <summary>
    /// Init clears this field when the new selection is not equipment.
    /// </summary>
    private OBDATEC.Protocol.Equip _equip = null;

    public void Init()
    {
        if (OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectItem is OBDATEC.Protocol.Equip)
        {
            _equip = OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectItem as OBDATEC.Protocol.Equip;
        }
        else
        {
            _equip = null;
        }

        RefreshInfo();
    }

    public void RefreshInfo()
    {
        if (HaveMoneyLabel != null)
        {
            // Money is shown even when nothing is selected.
            HaveMoneyLabel.text = OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.Money.ToString();
        }
        if (NeedMoneyLabel != null)
        {
            if (_equip == null)
            {
                // With no equipment the cost is cleared and StrengNeedMoney is left unchanged.
                NeedMoneyLabel.text = string.Empty;
            }
            else
            {
                // The cost uses the same per-type rules as the experience total, in int
                // arithmetic; two usable items with EnhanceExp 30 give a cost of 60.
                int _totalExp = 0;

                for (int _index = OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.MaterialItemList.Count; _index-- > 0; )
                {
                    OBDATEC.Protocol.ItemBase _item = OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.MaterialItemList[_index];
                    int _count = OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.MaterialCountList[_index];

                    switch (_item.SrcType)
                    {
                        case OBDATEC.Protocol.ItemType.Equip:
                            {
                                OBDATEC.Protocol.Equip _equip = _item as OBDATEC.Protocol.Equip;
                                //如果是配件
                                if (OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data.ContainsKey("AccessoryEXP")
                                    && OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data.ContainsKey(_equip.ItemID))
                                {
                                    switch (OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data[_equip.ItemID].Quality)
                                    {
                                        case 1:
                                            _totalExp += OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["AccessoryEXP"].Value01;
                                            break;
                                        case 2:
                                            _totalExp += OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["AccessoryEXP"].Value02;
                                            break;
                                        case 3:
                                            _totalExp += OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["AccessoryEXP"].Value03;
                                            break;
                                        case 4:
                                            _totalExp += OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["AccessoryEXP"].Value04;
                                            break;
                                        case 5:
                                            _totalExp += OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["AccessoryEXP"].Value05;
                                            break;
                                    }
                                }
                            }
                            break;
                        case OBDATEC.Protocol.ItemType.UsableItem:
                            {
                                OBDATEC.Protocol.Item _item1 = _item as OBDATEC.Protocol.Item;
                                int _exp = OBDATEC.Common.BaseData<int, OBDATEC.Common.UsableItemData>.Data[_item1.ItemID].EnhanceExp;
                                int _count1 = _count;
                                _totalExp += (_exp * _count1);

                            }
                            break;
                        case OBDATEC.Protocol.ItemType.UnUsableItem:
                            {
                                OBDATEC.Protocol.UnUsableltem _item2 = _item as OBDATEC.Protocol.UnUsableltem;
                                int _exp = OBDATEC.Common.BaseData<int, OBDATEC.Common.UnUsableItemData>.Data[_item2.ItemID].EnhanceExp;
                                int _count2 = _count;
                                _totalExp += (_exp*_count2);
                            }
                            break;
                    }
                }
                // The total is shown and then stored in StrengNeedMoney; both happen only when
                // NeedMoneyLabel is assigned and equipment is selected, otherwise StrengNeedMoney
                // keeps its previous value.
                NeedMoneyLabel.text = _totalExp.ToString();
                //录入欲消耗金币数量
                OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.StrengNeedMoney = _totalExp;
            }
        }
    }
}
