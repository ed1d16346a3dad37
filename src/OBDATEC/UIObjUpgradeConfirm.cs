/*
 * Drives the upgrade confirmation panel for an equip item. It totals the enhance exp from the
 * materials held in the MainUIMediator lists, previews the level, exp bars and stats the item
 * would reach, and sends the enhance request once the player confirms. Init stores the item and
 * calls RefreshSelectList, which must run GetMaterialExp before the display methods because they
 * all read _getExpFromMaterial. OnEnhanceClick checks the level cap and the player's money, then a
 * two-button dialog calls ConfrimUpgarade, which saves the pre-upgrade exp and level on the
 * mediator before ExecuteStreng packs the materials into the request. OnCancelClick clears the
 * shared material state and hides the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
public class UIObjUpgradeConfirm : UnityEngine.MonoBehaviour
{
    public InfoUIType Type = InfoUIType.Accessory;
    // =====  UI  ===== //
    public UIObjUpgradeRoot UpgradeRoot;
    public UILabel ItemName;
    public UISprite ItemIcon;
    public UISprite[] ItemStars;
    public UnityEngine.GameObject EquippingLabel;
    public UILabel ItemLevel;
    public UISprite TypeIcon;
    public UILabel[] StatusName;
    public UILabel[] OriginalStatus;
    public UILabel[] RaiseStatus;

    public UILabel CurrentExpNum;
    public UILabel AffterExpNum;
	public UILabel NextLevelNeedExpNum;
    public UILabel GetExpNum;
	public UILabel AffterLevel;
    public UILabel[] NeedMoneys;
    public UILabel[] OwnMoneys;

    public UISprite ExpBar;
    public UILabel ExpBarExpValue;
    public UILabel ExpBarMaxExpValue;
    public UISprite ExpRaiseBar;

    public UILabel LevelRatio;
    public UILabel ConfrimLabel;
    public UILabel CancelLabel;

    public InfiniteListPopulator ItemPopulator;
    public PlayTweenController TweenController;
    public UnityEngine.GameObject ReachMaxLevelObject;
    public StarSetter ItemStarSetter;
    public UnityEngine.GameObject Blackbutton;

    // =====  Upgrade Data  ===== //

    private ItemBase _currentItem;

    /// <summary>
    /// Item ID cached by TextSetUp; OnEnhanceClick reads it for the dialog's item name, so it only
    /// holds a value after a refresh.
    /// </summary>
    private int _curItemID;
    private bool _curOperation;
    private Equip _selectEquip;
    private int _level;
    private byte _quality;
    /// <summary>
    /// Cumulative exp thresholds for the item's quality: entry L is the total exp at which level L
    /// ends, so level L spans from _expRef[L-1] (or 0 at level 0) to _expRef[L].
    /// </summary>
    private List<long> _expRef;
    /// <summary>
    /// Total exp the selected materials give. MoneySetUp also shows it as the money cost, and
    /// OnEnhanceClick compares it with the player's money, so exp and cost are one to one.
    /// </summary>
    private long _getExpFromMaterial;
    [UnityEngine.HideInInspector]
    public bool IsReturnOn = true;
    /// <summary>
    /// The item must be an Equip: TextSetUp casts it with as and calls members on the result, so
    /// any other ItemBase throws there.
    /// </summary>
    public void Init(ItemBase item)
    {
        gameObject.SetActive(true);
        _currentItem = item;
        IsReturnOn = true;
        RefreshSelectList();
        if(TweenController != null)
        {
            TweenController.PlayTweeners(true);
        }
        if(Blackbutton != null)
        {
            // Assigning onClick replaces any earlier handler instead of adding one, so repeated
            // Init calls leave a single cancel handler.
            UIEventListener.Get(Blackbutton).onClick = delegate(UnityEngine.GameObject balckButton) {
                OnCancelClick();
            };   
        }

        if(ItemStarSetter != null)
        {
            ItemStarSetter.SetAll(_currentItem.ItemID);
        } 
    }

    public void OnCancelClick()
    {
        // Clears the shared material lists and order data so the next visit starts with no
        // selection; _getExpFromMaterial is zeroed to match.
        BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Clear();
        BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialCountList.Clear();
        ItemDataUtility.ItemPosToOrderAndQuantityData.Clear();

        _getExpFromMaterial = 0;
        UpgradeRoot.ClearUpSelectDic();
        UpgradeRoot.EnhanceListReTurnOn();

        if(TweenController != null)
        {
            // The panel is deactivated only after the closing tween finishes; with no
            // TweenController it stays active.
            TweenController.SetOnFinishedEvent(delegate () {
                gameObject.SetActive(false);
            });
            TweenController.PlayTweeners(false);
        }
    }

    public void OnEnhanceClick()
    {
        // Checks in order: level cap first, then that the materials give any exp, then that money
        // covers the cost, which equals the exp total.
        if (!BasePlayerInfoMediator<ContainerMediator>.Instance.CanEquipLevelUp(_currentItem as Equip))
        {
            MessageManager.Instance.SendMessage(SystemMessageType.ArriveStrengthenMaximum);
        }
        else
        {
            if (_getExpFromMaterial > 0)
            {
                if (BasePlayerInfoMediator<MainUIMediator>.Instance.Money >= _getExpFromMaterial)
                {
                    // The dialog gets the item name as a format argument and calls ConfrimUpgarade
                    // with the player's choice; nothing is sent before then.
                    Message2ButtonManager.Instance.Init("385", "670", ConfrimUpgarade, new object[] { ItemDataUtility.GetItemName(_curItemID) });
                }
                else
                {
                    MessageManager.Instance.SendMessage(SystemMessageType.MoneyNotEnough);
                }
            }
            else
            {
                MessageManager.Instance.SendMessage(SystemMessageType.MeterialNotenough);
            }
        }  
      
    }

    /// <summary>
    /// Opens material selection through UpgradeRoot, but only while the item can still level up.
    /// </summary>
    public void OnSelectMaterialClick()
    {
        if (!BasePlayerInfoMediator<ContainerMediator>.Instance.CanEquipLevelUp(_currentItem as Equip))
        {
            MessageManager.Instance.SendMessage(SystemMessageType.ArriveStrengthenMaximum);
        }
        else
        {
            UpgradeRoot.SetUpMaterialSelect(_currentItem);           
        }       
    }

    /// <summary>
    /// GetMaterialExp runs first because MoneySetUp, TextSetUp and the list all depend on the
    /// current material totals; call this again whenever the material lists change.
    /// </summary>
    public void RefreshSelectList()
    {
        GetMaterialExp();
        MoneySetUp();
        TextSetUp();
        ItemPopulator.InitTableView(GetMaterialItemDataList());

    }


    /// <summary>
    /// Caches the equip, its ID and its equipped state for the later methods, then fills name,
    /// icon, career icon, stars and current stats before ExpTextSetUp works out the exp view.
    /// </summary>
    private void TextSetUp()
    {
        _selectEquip = _currentItem as Equip;
        _curItemID = _currentItem.ItemID;
        _curOperation = _selectEquip.IsEquiping();
        ItemName.text = ItemDataUtility.GetItemName(_curItemID);
        ItemIcon.spriteName = ItemDataUtility.GetIconSpriteName(_curItemID);

        TypeIcon.spriteName = ItemDataUtility.GetCareerIcon(GetCareerType(_curItemID));
        ItemLevel.text = ItemDataUtility.GetEquipLevelContent(_selectEquip);

        UIAtlasLoader.LoadAtlas(_curItemID, ItemIcon, this);

        ItemDataUtility.SetStar(ItemStars, ItemDataUtility.GetItemQuality(_currentItem.SrcType, _curItemID));
        ItemDataUtility.SetCombatAttrData(_selectEquip, StatusName, OriginalStatus);
        // Raise labels are cleared so stale previews vanish; NewExpSetUp fills them only when the
        // materials give exp.
        for (int i = 0; i < RaiseStatus.Length; i++)
        {
            RaiseStatus[i].text = string.Empty;
        }

        GetMaterialExp();
        ExpTextSetUp();
        MoneySetUp();
        CancelLabel.text = Localization.Get("882");
        EquippingLabel.SetActive(_selectEquip.IsEquiping());

    }

    /// <summary>
    /// Items missing from the EquipData table get career type 0.
    /// </summary>
    private int GetCareerType(int itemID)
    {
        return BaseData<int, EquipData>.Data.ContainsKey(itemID) ? BaseData<int, EquipData>.Data[itemID].CareerLimit : 0;
    }
    /// <summary>
    /// Shows the item's position inside its current level. Example with _expRef = [100, 250, 450],
    /// level 1 and 180 exp: the level runs from 100 to 250, 70 exp remain of a 150 span, the bar
    /// fills 1 - 70/150 ≈ 0.53 and the text reads 80 / 150.
    /// </summary>
    private void ExpTextSetUp()
    {
        _level = _selectEquip.EnhanceLevel;
        _quality = (byte)BaseData<int, EquipData>.Data[_selectEquip.ItemID].Quality;
        _expRef = EquipExpData.DataDictExp[_quality];
		int reforgeNum = BaseData<int, EquipData>.Data[_selectEquip.ItemID].ReforgeNum;
		// Level cap for the next reforge stage, looked up from the item's EquipData reforge count.
		int reforgeMaxLv = BaseData<int, ReforgeData>.Data[reforgeNum + 1].LevelLimit;
		// At or above the cap, the end threshold falls back to the current level's start, so the
		// table is not read past the cap and the span becomes 0.
		long finalNeedToNextLevelExp = reforgeMaxLv <= _selectEquip.EnhanceLevel ? _expRef[_selectEquip.EnhanceLevel - 1] : _expRef[_selectEquip.EnhanceLevel];
        long orignalNeedToNextLevelExp = _selectEquip.EnhanceLevel > 0 ? _expRef[_selectEquip.EnhanceLevel - 1] : 0;
        long currentExp = _selectEquip.EnhanceExp;
        long needToNextLevelExp = finalNeedToNextLevelExp - currentExp;
        long thisLevelNeedExp = finalNeedToNextLevelExp - orignalNeedToNextLevelExp;
        long finalExp = currentExp + _getExpFromMaterial;
		if (CurrentExpNum!=null) {
			CurrentExpNum.text = currentExp.ToString ();	
		}
		if (NextLevelNeedExpNum!=null) {
				if (BasePlayerInfoMediator<ContainerMediator>.Instance.CanEquipLevelUp (_selectEquip)) {
				NextLevelNeedExpNum.text = finalNeedToNextLevelExp.ToString ();
				} else {
					NextLevelNeedExpNum.text = "--";
				}
		}
        if (GetExpNum != null)
        { 
            GetExpNum.text = _getExpFromMaterial.ToString();
        }
		if (ExpBar!=null) {
			// When the item cannot level further, the bar is shown full instead of dividing by the
			// zero span.
			if (BasePlayerInfoMediator<ContainerMediator>.Instance.CanEquipLevelUp (_selectEquip)) {
				ExpBar.fillAmount = 1 - ((float)needToNextLevelExp / (float)thisLevelNeedExp);
			}else{
				ExpBar.fillAmount = 1;
			}
		}
		ExpBarExpValue.text = (currentExp - orignalNeedToNextLevelExp).ToString ();
        ExpBarMaxExpValue.text = " / " + thisLevelNeedExp.ToString();

        NewExpSetUp();
    }

    /// <summary>
    /// Previews the result of adding the material exp. ExpToEnLv maps the total to a level; the
    /// loop then steps back while the mediator rejects levelling from newLevel - 1, and clamps the
    /// shown exp to the start threshold of the level it settles on.
    /// </summary>
    private void NewExpSetUp()
    {
		int reforgeNum = BaseData<int, EquipData>.Data[_selectEquip.ItemID].ReforgeNum;
		int reforgeMaxLv = BaseData<int, ReforgeData>.Data[reforgeNum + 1].LevelLimit;
		long finalNeedToNextLevelExp = reforgeMaxLv <= _selectEquip.EnhanceLevel ? _expRef[_selectEquip.EnhanceLevel - 1] : _expRef[_selectEquip.EnhanceLevel];
		long orignalNeedToNextLevelExp = _selectEquip.EnhanceLevel > 0 ? _expRef[_selectEquip.EnhanceLevel - 1] : 0;
		long currentExp = _selectEquip.EnhanceExp;
		long needToNextLevelExp = finalNeedToNextLevelExp - currentExp;
		long thisLevelNeedExp = finalNeedToNextLevelExp - orignalNeedToNextLevelExp;
		long currExp = _selectEquip.EnhanceExp;
		long finalExp = currExp + _getExpFromMaterial;
        int newLevel = BasePlayerInfoMediator<MainUIMediator>.Instance.ExpToEnLv(finalExp);

		if (AffterLevel != null)
		{
			// The cap loop runs only inside this check, so without an AffterLevel label the level
			// from ExpToEnLv is used as is below.
			while (!BasePlayerInfoMediator<MainUIMediator>.Instance.CanEquipLevelUp (newLevel- 1)) {
				newLevel--;
				finalExp=_expRef [ newLevel-1];
			}
			AffterLevel.text = newLevel.ToString();
		}
        if (AffterExpNum != null)
        {
            AffterExpNum.text = finalExp.ToString();
        }

		// The ratio and the max-level marker read the cap from the equip instance's own
		// ReforgeNum.
		LevelRatio.text="Lv."+newLevel.ToString()+" / "+BaseData<int, ReforgeData>.Data[_selectEquip.ReforgeNum + 1].LevelLimit.ToString();
		if(newLevel == BaseData<int, ReforgeData>.Data[_selectEquip.ReforgeNum + 1].LevelLimit)
		{
			UIUtility.ObjectSetActive(ReachMaxLevelObject, true, this);
		}
		else
		{
			UIUtility.ObjectSetActive(ReachMaxLevelObject, false, this);
		}
        ExpRaiseBar.fillAmount = 0;
		// Any level gain fills the raise bar. Otherwise it shows the fraction of the current level
		// reached: for example, 180 + 50 exp in the 100 to 250 level gives (230 - 100) / 150 ≈
		// 0.87.
		if(newLevel != _selectEquip.EnhanceLevel) 
		{
			ExpRaiseBar.fillAmount = 1;
		}
		else
		{
			ExpRaiseBar.fillAmount = (finalExp - orignalNeedToNextLevelExp) / (float)thisLevelNeedExp;
		}

        // The stat preview for newLevel appears only when the materials add exp; otherwise the
        // raise column stays empty.
        if (_getExpFromMaterial > 0)
        {
            ItemDataUtility.SetCombatAttrDataByLevel(_selectEquip, newLevel, RaiseStatus);
        }
        else
        {
            for (int i = 0; i < RaiseStatus.Length; i++)
            {
                RaiseStatus[i].text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Sums exp over the parallel MaterialItemList and MaterialCountList, which must line up by
    /// index and have equal length; walking backwards does not change the sum.
    /// </summary>
    private void GetMaterialExp()
    {
        long TotalExp = 0;
        int i = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count;
        while (i-- > 0)
        {
            ItemBase _item = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList[i];
            int itemCount = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialCountList[i];
            switch (_item.SrcType) // determine item type
            {
                // An equip material gives a fixed amount from the AccessoryEXP constant, chosen by
                // its quality 1 to 5, and its count is ignored. Other qualities, a missing
                // constant or a missing EquipData row add nothing.
                case ItemType.Equip:
                    Equip equipItem = (Equip)_item;
                    if (BaseData<string, Constant>.Data.ContainsKey("AccessoryEXP") && BaseData<int, EquipData>.Data.ContainsKey(equipItem.ItemID))
                    {
                        switch (BaseData<int, EquipData>.Data[equipItem.ItemID].Quality)
                        {
                            case 1:
                                TotalExp += BaseData<string, Constant>.Data["AccessoryEXP"].Value01;
                                break;
                            case 2:
                                TotalExp += BaseData<string, Constant>.Data["AccessoryEXP"].Value02;
                                break;
                            case 3:
                                TotalExp += BaseData<string, Constant>.Data["AccessoryEXP"].Value03;
                                break;
                            case 4:
                                TotalExp += BaseData<string, Constant>.Data["AccessoryEXP"].Value04;
                                break;
                            case 5:
                                TotalExp += BaseData<string, Constant>.Data["AccessoryEXP"].Value05;
                                break;
                        }
                    }
                    break;
                // Stackable items give their table EnhanceExp times the selected count; for
                // example, 3 items of 40 exp add 120.
                case ItemType.UsableItem:
                    Item tempItem = (Item)_item;
                    long itemExp = BaseData<int, UsableItemData>.Data[tempItem.ItemID].EnhanceExp;
                    long totalItemExp = itemExp * itemCount;
                    TotalExp += totalItemExp;
                    break;
                // Same rule as usable items, read from the UnUsableItemData table; item types not
                // listed add nothing.
                case ItemType.UnUsableItem:
                    UnUsableltem unusableItem = (UnUsableltem)_item;
                    long unusableitemExp = BaseData<int, UnUsableItemData>.Data[unusableItem.ItemID].EnhanceExp;
                    long unusabletotalItemExp = unusableitemExp * itemCount;
                    TotalExp += unusabletotalItemExp;
                    break;
            }
        }
        // Overwrites rather than adds, so calling this again does not double the total.
        _getExpFromMaterial = TotalExp;
    }

    /// <summary>
    /// Null arrays and null entries are skipped. Every owned-money label shows the player's money,
    /// and every cost label shows the material exp total.
    /// </summary>
    private void MoneySetUp()
    {
        if (OwnMoneys != null)
        {
            foreach (UILabel ownMoneyText in OwnMoneys)
            {
                if (ownMoneyText != null)
                {
                    ownMoneyText.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Money.ToString();
                }
            }
        }
        if (NeedMoneys != null)
        {
            foreach (UILabel needMoneyText in NeedMoneys)
            {
                if (needMoneyText != null)
                {
                    if(_getExpFromMaterial == 0)
                    {
                        needMoneyText.text = "0";
                    }
                    else
                    {
                        needMoneyText.text = _getExpFromMaterial.ToString();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds one cell per material for the infinite list; OrderNumber keeps the list index so each
    /// cell maps back to its entry in MaterialCountList.
    /// </summary>
    private ArrayList GetMaterialItemDataList()
    {
        ArrayList dataList = new ArrayList();
        if (BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count > 0)
        {
            List<ItemBase> tempItemBaseList = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList;
            int count = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count;
            for (int i = 0; i < count; i++)
            {
                // The is test is false for null, so null entries get no cell.
                if (tempItemBaseList[i] is ItemBase)
                {
                    ItemBase item = tempItemBaseList[i];
                    BegPageCellData newBegData = new BegPageCellData();
                    ItemType tempItemType = ItemDataUtility.GetItemType(item.ItemID);
                    newBegData.ItemID = item.ItemID;
                    newBegData.ItemType = (byte)tempItemType;
                    newBegData.ItemQuality = ItemDataUtility.GetItemQuality(tempItemType, item.ItemID);
                    newBegData.ItemName = ItemDataUtility.GetItemName(item.ItemID);
                    newBegData.ItemIcon = ItemDataUtility.GetIconSpriteName(item.ItemID);
                    newBegData.IsEquipping = ItemDataUtility.IsEquipping(item);
                    newBegData.ItemStatus = string.Empty;
                    newBegData.CurrentFilterUIType = 0;

                    newBegData.OrderNumber = i;
                    newBegData.ItemQuantity = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialCountList[i];
                    newBegData.IsItemSelectInfoOn = true;

                    dataList.Add(newBegData);
                }
            }
        }
        return dataList;
    }

    /// <summary>
    /// Packs the request as a flat array of position and count pairs; for example, two materials
    /// give [pos0, count0, pos1, count1]. The upgraded item's position comes from the mediator's
    /// SelectItem, not from _currentItem.
    /// </summary>
    private void ExecuteStreng(bool result)
    {
        if (result)
        {
            int selectCount = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count;
            int itemPos = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem.Container.ContainerPos;            

            int[] MaterialList = new int[selectCount * 2];

            for (int i = 0; i < selectCount ; i++)
            {
                MaterialList[i * 2] = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList[i].Container.ContainerPos;
                MaterialList[i * 2 + 1] = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialCountList[i];                
            }
            BasePlayerInfoMediator<ContainerMediator>.Instance.SendStrengEquip(itemPos, MaterialList);
        }
    }

    /// <summary>
    /// On confirm, the pre-upgrade exp and level are stored on the mediator before the request goes
    /// out, because the result screen animates from OrigExp and OrigLevel; UpgradeRoot also
    /// receives the item as OriginalItem.
    /// </summary>
    private void ConfrimUpgarade(bool result)
    {
        if(result)
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OrigExp = _selectEquip.EnhanceExp;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OrigLevel = _selectEquip.EnhanceLevel;
            UpgradeRoot.OriginalItem = _currentItem;
            ExecuteStreng(true);
        }
    }
}
}
