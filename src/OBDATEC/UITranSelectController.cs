/*
 * Keeps the player's pick of items to trade, up to a maximum, and mirrors it onto the backpack
 * list. The list reports each tap through MainUIMediator.OnSelectListRefresh as an int array of
 * ID, position, stack count and data index. This controller toggles the pick, numbers the picked
 * cells in pick order and updates the "n/max" label. The Next button hands the picked list to
 * MainUIMediator, and Release drops the state so the next TurnOn rebuilds it.
 */
using Zenlebex.Framework;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Protocol;

namespace OBDATEC
{
	/// <summary>
	/// One picked item: its ID, its backpack position (the key of the pick), the chosen count and
	/// its index in the list's filtered data.
	/// </summary>
	public struct SelectItemInfo
	{
		public int ItemID;
		public int ItemPos;
		public int ItemStackNum;
		public int ItemDataIndex;

		public SelectItemInfo(int itemID, int itemPos, int stackNum, int dataIndex)
		{
			ItemID = itemID;
			ItemPos = itemPos;
			ItemStackNum = stackNum;
			ItemDataIndex = dataIndex;
		}
	}

	public class UITranSelectController : MonoBehaviour
	{
		#region Components

		public UITranSelectList SelectList;
		public PlayTweenController TweenController;
		public UIButton ClearButton;
		public UIButton NextButton;
		public UILabel CurrentSelectItemCount;

		#endregion
		#region Fileds
		/// <summary>
		/// Slot order of the int array passed to OnSelectListRefresh; Count gives the array length,
		/// 4.
		/// </summary>
		public enum SelectDataIndex
		{
			ItemID,
			ItemPos,
			ItemStackNum,
			ItemDataIndex,
			Count
		}

		private int _maxSelectCount;
		private List<SelectItemInfo> _curSelectList;
		/// <summary>
		/// Positions of picked items, kept in step with _curSelectList for fast lookups; the list
		/// gets its own copy through SetSelectSet.
		/// </summary>
		private HashSet<int> _itemPosSet;
		#endregion

		#region Public Method
		public void OnClearSelectList()
		{
			for (int i = 0; i < _curSelectList.Count; i++)
			{
				var item = SelectList.GetItemBehavior(_curSelectList[i].ItemPos);
				if (item)
					item.SetSelectObjectActive(false);
			}

			_curSelectList.Clear();
			_itemPosSet.Clear();
			SelectList.SetSelectSet(_itemPosSet);
			CurrentSelectItemCount.text = string.Concat("0/", _maxSelectCount);
		}

		public void OnSelectItemFinished()
		{
			MainUIMediator.Instance.OnSelectItemFinished(_curSelectList);
		}
		#endregion

		#region Turn On and Off
		public void TurnOn(int maxSelectCount)
		{
			// Setup runs only on the first TurnOn after creation or Release, so the picks and the
			// stored maximum survive a TurnOff and TurnOn pair.
			if (null == _curSelectList)
			{
				_maxSelectCount = maxSelectCount;
				_curSelectList = new List<SelectItemInfo>();
				_itemPosSet = new HashSet<int>();

				ClearButton.onClick.Clear();
				ClearButton.onClick.Add(new EventDelegate(OnClearSelectList));

				NextButton.onClick.Clear();
				NextButton.onClick.Add(new EventDelegate(OnSelectItemFinished));
			}
			
			TweenController.PlayTweeners(true);
			CurrentSelectItemCount.text = _curSelectList.Count + "/" + maxSelectCount;
			// Added here and removed in TurnOff, so the calls must pair up or the handler runs
			// twice per refresh.
			SelectList.ItemPopulator.InfiniteItemInitFinishedEvent += OnInfiniteSelectListRefresh;
			SelectList.SetSelectSet(_itemPosSet);
			MainUIMediator.Instance.OnSelectListRefresh = OnSelectListRefresh;
		}

		public void TurnOff()
		{
			TweenController.PlayTweeners(false);
			SelectList.ItemPopulator.InfiniteItemInitFinishedEvent -= OnInfiniteSelectListRefresh;
			SelectList.SetSelectSet(null);
			MainUIMediator.Instance.OnBaseItemListDestroy();
			MainUIMediator.Instance.OnSelectListRefresh = null;
		}
		#endregion
		public void Release()
		{
			if (null != _curSelectList)
			{
				_curSelectList.Clear();
				_curSelectList = null;
			}

			if (null != _itemPosSet)
			{
				_itemPosSet.Clear();
				_itemPosSet = null;
			}
		}

		#region Private and Protected Method
		private void RefreshSelectItemList()
		{
			// Renumbers the picked cells by their place in _curSelectList; after removing the
			// second of three picks, the third becomes order 1. Cells not currently built return
			// null and are skipped.
			if (_curSelectList.Count == 0)
				return;

			for (int i = 0; i < _curSelectList.Count; i++)
			{
				var item = SelectList.GetItemBehavior(_curSelectList[i].ItemPos);
				if (item)
					item.SetOrderAndQuantity(i, _curSelectList[i].ItemStackNum);
			}
		}

		private void OnInfiniteSelectListRefresh(bool value)
		{
			RefreshSelectItemList();
		}

		private void OnSelectListRefresh(int[] data)
		{
			int id = data[(int)SelectDataIndex.ItemID];
			int pos = data[(int)SelectDataIndex.ItemPos];
			int stackNum = data[(int)SelectDataIndex.ItemStackNum];
			int dataIndex = data[(int)SelectDataIndex.ItemDataIndex];

			// A tap on an already picked position is a deselect, whatever count the array carries.
			if (_itemPosSet.Contains(pos))
			{
				int index = 0;

				for (int i = 0; i < _curSelectList.Count; i++)
				{
					if (pos == _curSelectList[i].ItemPos)
					{
						index = i;
						break;
					}
				}

				_curSelectList.RemoveAt(index);
				_itemPosSet.Remove(pos);
				// Removing an entry shifts the later picks down, so RefreshSelectItemList
				// renumbers them after the label update.
				SelectList.GetItemBehavior(pos).SetSelectObjectActive(false);
				CurrentSelectItemCount.text = _curSelectList.Count + "/" + _maxSelectCount;
				RefreshSelectItemList();
				return;
			}

			// When the selection is full, a sound plays and the pick is ignored; the list, which
			// recorded it already, gets the selection back without it.
			if (_curSelectList.Count == _maxSelectCount)
			{
				AudioPrefabController.Instance.PlayAudio("S_UI_Yes", AudioPrefabController.AudioType.Sound, false);
				SelectList.SetSelectSet(_itemPosSet);
				return;
			}

			// The order given is the count before adding, so the first pick gets 0.
			var behavior = SelectList.GetItemBehavior(pos);
			behavior.SetOrderAndQuantity(_curSelectList.Count, stackNum);
			_curSelectList.Add(new SelectItemInfo(id, pos, stackNum, dataIndex));
			_itemPosSet.Add(pos);
			CurrentSelectItemCount.text = _curSelectList.Count + "/" + _maxSelectCount;
		}
		#endregion
	}
}
