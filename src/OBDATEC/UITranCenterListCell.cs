/*
 * Shows one trade slot. An item ID of -1 marks an empty slot: icon, magnifier and count are
 * hidden, and the empty field shows only when dataType is 0. Otherwise the icon, one quality frame
 * and the stack count are filled and the atlas is loaded. The stored ID and count feed the detail
 * button.
 */
using UnityEngine;

namespace OBDATEC
{
	public class UITranCenterListCell : MonoBehaviour
	{
		private int _itemID;
		private int _itemStackNum;

		#region Components
		public GameObject Magnifier;
		public GameObject EmptyField;
		public UIButton ItemButton;
		public UIButton ItemDetailButton;
		public UISprite ItemIcon;
		public UISprite[] ItemQuality;
		public UILabel ItemStackNum;
		#endregion

		#region Public Methods
		public void Init(int dataType, UITransactionItemInfo itemInfo, EventDelegate.Callback btnEvent)
		{
			_itemID = itemInfo.ItemID;
			_itemStackNum = itemInfo.StackNum;

			EmptyField.SetActive(itemInfo.ItemID == -1 && dataType == 0 ? true : false);
			Magnifier.SetActive(itemInfo.ItemID == -1 ? false : true);
			ItemIcon.gameObject.SetActive(itemInfo.ItemID == -1 ? false : true);
			ItemStackNum.gameObject.SetActive(itemInfo.ItemID == -1 ? false : true);

			// A null callback leaves the current click handler in place; otherwise the callback
			// replaces it, so repeated Init calls don't stack handlers.
			if (null != btnEvent)
			{
				ItemButton.onClick.Clear();
				ItemButton.onClick.Add(new EventDelegate(btnEvent));
			}

			for (int i = 0; i < ItemQuality.Length; i++)
				ItemQuality[i].gameObject.SetActive(false);

			if (itemInfo.ItemID != -1)
			{
				ItemIcon.spriteName = itemInfo.Icon;
				// Quality is 1-based, so quality 3 lights ItemQuality[2]; every frame was hidden
				// just above, so only that one shows.
				ItemQuality[itemInfo.Quality - 1].gameObject.SetActive(true);
				ItemStackNum.text = itemInfo.StackNum.ToString();
				UIAtlasLoader.LoadAtlas(itemInfo.ItemID, ItemIcon, this);
			}
		}

		public void OnDetailBtnClicked()
		{
			if (-1 == _itemID)
			{
				AudioPrefabController.Instance.PlayAudio("S_UI_Yes", AudioPrefabController.AudioType.Sound, false);
				return;
			}

			ItemDataUtility.TurnOnItemInfoUIAysnc(_itemID, _itemStackNum, "960", this);
		}
		#endregion
	}
}
