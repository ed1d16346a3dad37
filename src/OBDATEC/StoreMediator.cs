/*
 * Runs a player's store session. It tracks the current store, the item picked for buying and a
 * capped list of inventory items picked for selling, and raises a callback whenever one of these
 * changes. Buy and sell requests go out through the owner's RPC methods. Replies come back into
 * ReceiveStoreResult, which decodes a long array and fires OnStoreResult. GetStoreData also makes
 * the requested store current, so CanBuy and SendRPCStoreShop depend on a store having been
 * fetched first.
 */
using System.Collections;
using System.Collections.Generic;

using Zenlebex.Framework.Logging;

using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
	public class StoreMediator : BasePlayerInfoMediator<StoreMediator>
	{
		private static System.Action<int> _intCallback;
		private static System.Action _callback;
		private static System.Action<int> _secondIntCallback;
		private static System.Action<bool, int, int> _resultCallback;

		/// <summary>
		/// Holds 0 unless assigned elsewhere. CurrentSelectedItemID starts at this value, and
		/// RefreshInfo treats it as "no item selected".
		/// </summary>
		public static int InvalidItemID;
		/// <summary>
		/// Upper bound on entries in CurrentSelectedList, enforced by AddItemToSellingList.
		/// </summary>
		public static int MaxSellCount = 10;
		public int CurrentStore;
		public int CurrentSelectedItemID = InvalidItemID;
		public StoreAct CurrentAct;
		public System.Collections.Generic.List<SellSelectedPack> CurrentSelectedList = new System.Collections.Generic.List<SellSelectedPack>();

		/// <summary>
		/// The callbacks start as empty lambdas, so they can be invoked without null checks even
		/// when nothing has subscribed.
		/// </summary>
		public System.Action<int> OnStoreItemClicked = new System.Action<int>((int itemID) => { });
		public System.Action OnSellingListChanged = new System.Action(() => { });
		public System.Action<int> OnNewCnt = new System.Action<int>((int count) => { });
		public System.Action<bool, int, int> OnStoreResult = new System.Action<bool, int, int>((bool result, int itemID, int count) => { });

		public StoreMediator() : base()
		{
		}

		public override void Init()
		{
		}

		public override void OwnerInitDone()
		{
		}

		/// <summary>
		/// Three conditions must all hold: the item allows the player's class, the named container
		/// has an empty space, and the discounted price is strictly below the player's money. For
		/// example, a mastery AttributeValue of 1500 gives a discount of 0.15 and a factor of 0.85,
		/// so a MoneyVal of 200 costs 170 and needs Money above 170.
		/// </summary>
		public bool CanBuy(string containerName, int itemID)
		{
			if (!StoreData.DataDict.ContainsKey(this.CurrentStore))
			{
				CommonLogger.Error("[StoreMediator.CanBuy] Store [" + this.CurrentStore + "] is not exist");
				return false;
			}
			float priceFactor = 1f;
			int shopBonusID = BasePlayerInfoMediator<MainUIMediator>.Instance.ShopBonusID;
			if (BaseData<int, CharacterMastery>.Data.ContainsKey(shopBonusID))
			{
				CharacterMastery characterMastery = BaseData<int, CharacterMastery>.Data[shopBonusID];
				// The mastery value is stored in units of one ten-thousandth.
				float discount = characterMastery.AttributeValue / 10000f;
				priceFactor -= discount;
			}
			// The && operators short-circuit, so the container is only looked up if the class
			// check passes.
			return StoreData.DataDict[this.CurrentStore][itemID].CareerCond.Contains((PlayerClass)this._ownerInfo.PlayerClass) && 
				BasePlayerInfoMediator<ContainerMediator>.Instance.GetContainer<BaseContainer>(containerName).HasEmptySpace() && 
				(float)StoreData.DataDict[this.CurrentStore][itemID].MoneyVal * priceFactor < BasePlayerInfoMediator<MainUIMediator>.Instance.Money;
		}

		public void SendRPCStoreShop(int count)
		{
			// Buys whatever SelectItemInStore last chose, from whichever store GetStoreData last
			// made current.
			this._ownerInfo.SendRPCStoreShop(this.CurrentStore, this.CurrentSelectedItemID, count);
		}

		public void SendRPCStoreSell()
		{
			// Flattens the list into position/count pairs. Entries (pos 3, count 5) and (pos 7,
			// count 1) become [3, 5, 7, 1].
			int length = this.CurrentSelectedList.Count * 2;
			long[] posAndCounts = new long[length];
			for (int i = 0; i < length; i += 2)
			{
				posAndCounts[i] = this.CurrentSelectedList[i / 2].ContainerPos;
				posAndCounts[i + 1] = this.CurrentSelectedList[i / 2].Count;
			}
			this._ownerInfo.SendRPCStoreSell(posAndCounts);
			// Listeners are notified after the request is sent; the list itself is left as it is.
			this.OnSellingListChanged();
		}

		/// <summary>
		/// Index 0 holds the action code. A purchase (0) is laid out as [code, success flag,
		/// itemID, count]. A sale (1) is [code, success flag] and is reported with -1 for both item
		/// and count. Arrays that are too short and unknown codes are dropped without any callback.
		/// </summary>
		public void ReceiveStoreResult(long[] argLongArray, string argString)
		{
			if (argLongArray == null || argLongArray.Length == 0)
			{
				return;
			}
			switch ((int)argLongArray[0])
			{
				case 0:
					// 購買
					if (argLongArray.Length < 4)
					{
						return;
					}
					bool bought = argLongArray[1] == 1L;
					int itemID = (int)argLongArray[2];
					int count = (int)argLongArray[3];
					this.OnStoreResult(bought, itemID, count);
					break;
				case 1:
					// 販賣
					if (argLongArray.Length < 2)
					{
						return;
					}
					bool sold = argLongArray[1] == 1L;
					this.OnStoreResult(sold, -1, -1);
					break;
			}
		}

		public void SelectItemInStore(int itemID)
		{
			// Kept for later use by SendRPCStoreShop and RefreshInfo.
			this.CurrentSelectedItemID = itemID;
			this.OnStoreItemClicked(itemID);
		}

		public void RefreshInfo()
		{
			if (this.CurrentSelectedItemID != InvalidItemID)
			{
				// Re-raises the click so listeners redraw the selected item's details.
				this.OnStoreItemClicked(this.CurrentSelectedItemID);
			}
		}

		public bool AddItemToSellingList(ItemBase itemInfo, int count, int pos)
		{
			// When the list is full, the method returns false without notifying listeners.
			if (this.CurrentSelectedList.Count >= MaxSellCount)
			{
				return false;
			}
			this.CurrentSelectedList.Add(new SellSelectedPack(itemInfo, count, pos));
			this.OnSellingListChanged();
			return true;
		}

		public void RemoveItemFromSellingList(ItemBase itemInfo)
		{
			// Items are compared by reference and every matching entry is removed. The i-- makes
			// the loop re-check the entry that shifts into the freed slot. Listeners are notified
			// even when nothing was removed.
			for (int i = 0; i < this.CurrentSelectedList.Count; i++)
			{
				if (this.CurrentSelectedList[i].SelectedItem == itemInfo)
				{
					this.CurrentSelectedList.RemoveAt(i);
					i--;
				}
			}
			this.OnSellingListChanged();
		}

		public void ClearSellingList()
		{
			this.CurrentSelectedList.Clear();
			this.OnSellingListChanged();
		}

		public ArrayList GetStoreData()
		{
			return this.GetStoreData(this.CurrentStore, ItemFilterType.All);
		}

		public ArrayList GetStoreData(ItemFilterType filterType)
		{
			ArrayList storeData = this.GetStoreData(this.CurrentStore, filterType);
			return storeData;
		}

		/// <summary>
		/// If the store exists, this also sets CurrentStore as a side effect; if it doesn't, the
		/// method returns an empty list. A good's category comes from the first table that holds
		/// its ID, checked in the order usable, unusable, avatar group, equip. A good found in none
		/// of them stays All, so it never matches a specific filter.
		/// </summary>
		public ArrayList GetStoreData(int storeID, ItemFilterType filterType)
		{
			ArrayList arrayList = new ArrayList();
			if (StoreData.DataDict.ContainsKey(storeID))
			{
				foreach (StoreData goods in StoreData.DataDict[storeID].Values)
				{
					if (filterType == ItemFilterType.All)
					{
						arrayList.Add(goods);
					}
					else
					{
						ItemFilterType itemFilterType = ItemFilterType.All;
						int itemID = goods.ItemID;
						if (BaseData<int, UsableItemData>.Data.ContainsKey(goods.ItemID))
						{
							itemFilterType = (ItemFilterType)BaseData<int, UsableItemData>.Data[itemID].FilterType;
						}
						else if (BaseData<int, UnUsableItemData>.Data.ContainsKey(goods.ItemID))
						{
							itemFilterType = (ItemFilterType)BaseData<int, UnUsableItemData>.Data[itemID].FilterType;
						}
						else if (BaseData<int, AvatarGroupData>.Data.ContainsKey(goods.ItemID))
						{
							itemFilterType = (ItemFilterType)BaseData<int, AvatarGroupData>.Data[itemID].SelectType;
						}
						else if (BaseData<int, EquipData>.Data.ContainsKey(goods.ItemID))
						{
							itemFilterType = ItemFilterType.Decoration;
						}
						if (itemFilterType == filterType)
						{
							arrayList.Add(goods);
						}
					}
				}
				this.CurrentStore = storeID;
			}
			else
			{
				CommonLogger.Error("[StoreMediator.GetStoreData] Store [" + storeID + "] is not exist");
			}
			return arrayList;
		}

		public ArrayList GetSellingData()
		{
			ArrayList arrayList = new ArrayList();
			for (int i = 0; i < this.CurrentSelectedList.Count; i++)
			{
				arrayList.Add(this.CurrentSelectedList[i].SelectedItem);
			}
			// A non-empty list also moves the selection to its first item; an empty list leaves
			// the selection unchanged.
			if (arrayList.Count > 0)
			{
				this.CurrentSelectedItemID = this.CurrentSelectedList[0].SelectedItem.ItemID;
			}
			return arrayList;
		}

		/// <summary>
		/// Usable and unusable items are priced as MoneyValue times Count, so a value of 30 with a
		/// count of 4 adds 120. Equip and avatar group entries add their value once. Items found in
		/// none of the four tables add nothing.
		/// </summary>
		public int GetSellingPrice()
		{
			int total = 0;
			for (int i = 0; i < this.CurrentSelectedList.Count; i++)
			{
				ItemBase selectedItem = this.CurrentSelectedList[i].SelectedItem;
				if (BaseData<int, EquipData>.Data.ContainsKey(selectedItem.ItemID))
				{
					total += BaseData<int, EquipData>.Data[selectedItem.ItemID].MoneyValue;
				}
				else if (BaseData<int, UsableItemData>.Data.ContainsKey(selectedItem.ItemID))
				{
					total += BaseData<int, UsableItemData>.Data[selectedItem.ItemID].MoneyValue * this.CurrentSelectedList[i].Count;
				}
				else if (BaseData<int, UnUsableItemData>.Data.ContainsKey(selectedItem.ItemID))
				{
					total += BaseData<int, UnUsableItemData>.Data[selectedItem.ItemID].MoneyValue * this.CurrentSelectedList[i].Count;
				}
				else if (BaseData<int, AvatarGroupData>.Data.ContainsKey(selectedItem.ItemID))
				{
					total += BaseData<int, AvatarGroupData>.Data[selectedItem.ItemID].CurrencyValue;
				}
			}
			return total;
		}
	}
}
