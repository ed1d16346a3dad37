/*
 * Backpack item list used to pick trade items. It holds its own copy of the picked positions, set
 * by the controller through SetSelectSet. On a tap it toggles that copy and reports the tap to
 * MainUIMediator.OnSelectListRefresh. Items of type UsableItem or UnUsableItem first open a
 * quantity input, whose result is reported in place of 1. Press type 1 opens item details instead.
 * The list is rebuilt from sorted backpack data on turn-on, on filter changes and on the all
 * button.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Protocol;

namespace OBDATEC
{
	public class UITranSelectList : UIBaseItemList
	{
		#region Fileds
		private HashSet<int> _itemPosSet;
		private InputValueController _inputValueController;
		#endregion

		#region Public Method
		public BackPackItemBehaviorNew GetItemBehavior(int itemPos)
		{
			return ItemPopulator.GetBehaviorByItemContainerPos(itemPos) as BackPackItemBehaviorNew;
		}

		public void SetSelectSet(HashSet<int> itemSet)
		{
			// Copies the set, so later edits by the controller appear here only when it calls
			// again; null clears the copy.
			_itemPosSet = null == itemSet ? null : new HashSet<int>(itemSet);
		}
		#endregion
		#region Protected override Method
		protected override void OnTurnOn()
		{
			base.OnTurnOn();
			CastArrayListToItemBase(BackPack.GetItemList(ListType));
			RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(this.ItemFilter.CurFilterType, _backPackList, CurPageType), _behaviorList, _filterItemList));
		}

		protected override void SetEvent(bool value)
		{
			if (value)
			{
				MainUIMediator.Instance.OnItemListAllButtonClicked += OnItemListAllButtonClicked;
			}
			else
			{
				MainUIMediator.Instance.OnItemListAllButtonClicked -= OnItemListAllButtonClicked;
			}

			base.SetEvent(value);
		}

		protected override void Start()
		{
			transform.localPosition = new Vector3(0f, 10f);
			base.Start();
		}
		
		protected override void OnUIPressButtonClicked(int buttonIndex, int itemID, int itemPos, int curPressType)
		{
			base.OnUIPressButtonClicked(buttonIndex, itemID, itemPos, curPressType);

			if (curPressType == 1)
			{
				ItemDataUtility.TurnOnItemInfoUIAysnc(itemID, _filterItemList[buttonIndex].GetItemNum(), "225", this);
			}
			else
			{
				// The copy is null until the controller passes one, and again after TurnOff passes
				// null.
				if (null == _itemPosSet)
				{
					_itemPosSet = new HashSet<int>();
				}

				// The controller treats a known position as removal, so the 1 sent here is ignored
				// there.
				if (_itemPosSet.Contains(itemPos))
				{
					_itemPosSet.Remove(itemPos);
					MainUIMediator.Instance.OnSelectListRefresh(new int[] { SelectItemID, SelectItemPos, 1, SelectItemIndex });
				}
				else
				{
					// For these types the position is added only in GetItemSelectCount, the
					// input's result callback. The input is capped at the item's count in the
					// filtered list.
					if (ItemDataUtility.GetItemType(itemID) == OBDATEC.Protocol.ItemType.UnUsableItem || ItemDataUtility.GetItemType(itemID) == OBDATEC.Protocol.ItemType.UsableItem)
					{
						var info = new InputValueInfo();
						info.Content = ItemDataUtility.GetItemName(SelectItemID);
						info.ItemUnitPrice = 0;
						info.MaxValue = _filterItemList[SelectItemIndex].GetItemNum();
						info.DisplayType = CenterDisplayType.CPSetOff;
						info.Title = Localization.Get("411");
						
						InputBaseController.Init(this, info, GetItemSelectCount, null, InputBaseController.ControllerType.InputValue);
					}
					else
					{
						_itemPosSet.Add(itemPos);
						MainUIMediator.Instance.OnSelectListRefresh(new int[] { SelectItemID, SelectItemPos, 1, SelectItemIndex });
					}
				}
			}
		}

		protected override bool IsInvalidItem(OBDATEC.Protocol.ItemBase item)
		{
			if (item.IsBind())
			{
				return false;
			}

			if ((item is OBDATEC.Protocol.AvatarEquip || item is OBDATEC.Protocol.Equip) && ((item as OBDATEC.Protocol.IEquipable).IsEquiping()))
			{
				return false;
			}

			return true;
		}

		protected override void OnFilterButtonClicked()
		{
			RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(this.ItemFilter.CurFilterType, _backPackList, CurPageType), _behaviorList, _filterItemList));
			base.OnFilterButtonClicked();
		}

		/// <summary>
		/// Re-sorts the already filtered entries, while the filter button and the all button start
		/// again from the whole backpack list.
		/// </summary>
		protected override void OnFileterChanged()
		{
			RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(this.ItemFilter.CurFilterType, _filterItemList, CurPageType), _behaviorList, _filterItemList));
			base.OnFileterChanged();
		}

		#endregion
		#region Private and Protected Method
		private void OnItemListAllButtonClicked()
		{
			RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(this.ItemFilter.CurFilterType, _backPackList, CurPageType), _behaviorList, _filterItemList));
		}

		/// <summary>
		/// The result goes through int.Parse, so it must be an integer string; "5" reports a pick
		/// of 5. The position is added before the controller decides whether it accepts the pick.
		/// </summary>
		private void GetItemSelectCount(string result)
		{
			_itemPosSet.Add(SelectItemPos);
			MainUIMediator.Instance.OnSelectListRefresh(new int[] { SelectItemID, SelectItemPos, int.Parse(result), SelectItemIndex });
		}
		#endregion
	}
}
