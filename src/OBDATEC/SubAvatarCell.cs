/*
 * Draws one row of a scrolling list of sub-avatar slots for a single equipment position. Init
 * takes a SubAvatarCellData, resolves the backpack item at its ItemPos and picks one of three
 * looks: ItemPos -2 is a locked slot showing its open level, -1 is an empty slot, and any other
 * value is a filled slot showing the item's name, description and icon. Clicking a usable slot
 * that is not locked loads the item page prefab asynchronously, switches the group manager to the
 * equip selection page and records the slot in MainUIMediator. When the prefab arrives,
 * AvatarPageCallback configures the avatar list on it.
 */
using System.Collections.Generic;

using UnityEngine;

using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
	/// <summary>
	/// Built by SubAvatarList.ListGenerater. SlotCount is the zero-based slot index, and ItemPos is
	/// either a backpack position or one of the markers -1 and -2.
	/// </summary>
	public class SubAvatarCellData
	{
		public int SlotCount;
		public int ItemPos;
		public int OpenLevel;
		public string PosType;
		public bool IsUseable;
	}

	public class SubAvatarCell : InfiniteItemBehavior 
	{
		private const string _curPrefabPath = "ResourcesAB/CommonUINew/";

		/// <summary>
		/// Placeholder sprite names for empty and locked slots, keyed by position type. A position
		/// that is not listed gets an empty sprite name.
		/// </summary>
		private static Dictionary<string, string> _takeOffIconDict = new Dictionary<string, string>
		{
			{
				"Weapon",
				"60630022"
			},
			{
				"Hair",
				"60630015"
			},
			{
				"BodyUpper",
				"60630016"
			},
			{
				"BodyLower",
				"60630017"
			},
			{
				"Waist",
				"60630018"
			},
			{
				"Back",
				"60630019"
			}
		};

		/// <summary>
		/// Maps the same six position keys to the BinaryType given to the avatar list that
		/// AvatarPageCallback sets up.
		/// </summary>
		private static Dictionary<string, BinaryType> _curPosKeyToBinaryTypeDict = new Dictionary<string, BinaryType>
		{
			{
				"Weapon",
				BinaryType.first
			},
			{
				"Hair",
				BinaryType.Second
			},
			{
				"BodyUpper",
				BinaryType.Third
			},
			{
				"BodyLower",
				BinaryType.Fourth
			},
			{
				"Waist",
				BinaryType.Fifth
			},
			{
				"Back",
				BinaryType.Sixth
			}
		};

		[SerializeField]
		private UILabel _openItemText;
		[SerializeField]
		private UILabel _closeItemText;
		[SerializeField]
		private UILabel _openItemStateText;
		[SerializeField]
		private UILabel _closeItemStateText;
		[SerializeField]
		private GameObject _lockIcon;
		[SerializeField]
		private UISprite _iconSprite;

		private SubAvatarCellData _currentSubAvatarCellData;
		private ItemBase _currentItemBase;
		private AvatarData _currentAvatarData;
		private PlayerInfo _curPlayerInfo;
		private string _itemText = string.Empty;
		private string _itemStateText = string.Empty;

		/// <summary>
		/// Data of any other type is ignored.
		/// </summary>
		public override void Init(object data)
		{
			if (data is SubAvatarCellData)
			{
				// Both texts are cleared first, so a repeated Init for an empty or locked slot
				// does not keep an earlier item's description.
				this._itemText = string.Empty;
				this._itemStateText = string.Empty;
				this._currentSubAvatarCellData = data as SubAvatarCellData;
				// This lookup runs before the branch, even for the -1 and -2 markers.
				this._currentItemBase = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem("BackPack", this._currentSubAvatarCellData.ItemPos);
				this._curPlayerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
				if (this._currentSubAvatarCellData.ItemPos == -2)
				{
					// SlotCount is zero-based, so slot 0 with level 20 displays as "Slot 1 LV.20
					// 開放".
					this._itemText = string.Format("Slot {0} LV.{1} 開放", this._currentSubAvatarCellData.SlotCount + 1, this._currentSubAvatarCellData.OpenLevel);
					this._iconSprite.spriteName = SubAvatarCell._takeOffIconDict.ContainsKey(this._currentSubAvatarCellData.PosType) ? SubAvatarCell._takeOffIconDict[this._currentSubAvatarCellData.PosType] : string.Empty;
					UIAtlasLoader.LoadAtlas(AvatarDataType.AvatarAtlasTable[this._currentSubAvatarCellData.PosType], this._iconSprite, this);
					this.SetUpTextGroup(false);
					this.SetUpShowGroup(false);
					UIUtility.ObjectSetActive(this._lockIcon, true, null);
				}
				else if (this._currentSubAvatarCellData.ItemPos == -1)
				{
					this._itemText = string.Format("Slot {0}", this._currentSubAvatarCellData.SlotCount + 1);
					this._iconSprite.spriteName = SubAvatarCell._takeOffIconDict.ContainsKey(this._currentSubAvatarCellData.PosType) ? SubAvatarCell._takeOffIconDict[this._currentSubAvatarCellData.PosType] : string.Empty;
					UIAtlasLoader.LoadAtlas(AvatarDataType.AvatarAtlasTable[this._currentSubAvatarCellData.PosType], this._iconSprite, this);
					// An empty slot shows its open labels only if it is usable; otherwise its
					// closed labels are shown.
					this.SetUpTextGroup(this._currentSubAvatarCellData.IsUseable);
					this.SetUpShowGroup(this._currentSubAvatarCellData.IsUseable);
					UIUtility.ObjectSetActive(this._lockIcon, false, null);
				}
				else
				{
					// A filled slot picks the avatar variant that matches the player's gender.
					this._currentAvatarData = AvatarGroupData.GetAvatarDataByGender(this._currentItemBase.ItemID, (int)this._curPlayerInfo.PlayerGender);
					this._itemText = ItemDataUtility.GetItemName(this._currentItemBase.ItemID);
					this._itemStateText = ItemDataUtility.GetSubAvatarDescription(this._currentItemBase.ItemID, ", ");
					this._iconSprite.spriteName = ItemDataUtility.GetIconSpriteName(this._currentItemBase.ItemID);
					UIAtlasLoader.LoadAtlas(this._currentItemBase.ItemID, this._iconSprite, this);
					this.SetUpTextGroup(true);
					this.SetUpShowGroup(true);
					UIUtility.ObjectSetActive(this._lockIcon, false, null);
				}
			}
		}

		public void OnClickSlot()
		{
			// The -2 check also rejects locked slots, which ListGenerater already marks as not
			// usable.
			if (BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager != null && this._currentSubAvatarCellData.IsUseable && this._currentSubAvatarCellData.ItemPos != -2)
			{
				base.StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(base.gameObject, new ResourceManager.GameObjectCallback(AvatarPageCallback), "ResourcesAB/CommonUINew/BaseItemPage", true));
				BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager.Change("SubAvatarEquipSelectPage");
                // The equip position and sub-slot are recorded as "SubAvatar" plus the position
                // type and plus the slot index, alongside the slot's ItemPos.
                BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.EquipPos = "SubAvatar" + _currentSubAvatarCellData.PosType;
                BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.SubPos = "SubAvatar" + _currentSubAvatarCellData.SlotCount.ToString();
                BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.ItemPos = _currentSubAvatarCellData.ItemPos;
			}
		}

		/// <summary>
		/// Shows the open labels and hides the closed ones when isShow is true, and does the
		/// reverse when it is false.
		/// </summary>
		private void SetUpShowGroup(bool isShow)
		{
			UIUtility.ObjectSetActive(this._openItemText.gameObject, isShow, null);
			UIUtility.ObjectSetActive(this._openItemStateText.gameObject, isShow, null);
			UIUtility.ObjectSetActive(this._closeItemText.gameObject, !isShow, null);
			UIUtility.ObjectSetActive(this._closeItemStateText.gameObject, !isShow, null);
		}

		/// <summary>
		/// The same texts go into both label sets, so whichever set is visible has content.
		/// </summary>
		private void SetUpTextGroup(bool isShow)
		{
			UIUtility.SetLabelText(this._openItemText, this._itemText, null);
			UIUtility.SetLabelText(this._openItemStateText, this._itemStateText, null);
			UIUtility.SetLabelText(this._closeItemText, this._itemText, null);
			UIUtility.SetLabelText(this._closeItemStateText, this._itemStateText, null);
		}

		/// <summary>
		/// The binary type is read from MainUIMediator's SelectObject, not from this cell's
		/// PosType. If that key is missing, an error is logged and CurBinaryType is left unset.
		/// </summary>
		private void AvatarPageCallback(GameObject downloadedGameObject, List<object> paraObj)
		{
			UIObjSubAvatarList uIObjSubAvatarList = downloadedGameObject.AddComponent<UIObjSubAvatarList>();
			uIObjSubAvatarList.ListFilterUIType = FilterUIType.None;
			uIObjSubAvatarList.ListType = ItemFilterType.Avatar;
			uIObjSubAvatarList.CurFilterClickType = FilterClickType.Single;
			uIObjSubAvatarList.CurPageType = PageType.AvatarPage;
			if (!SubAvatarCell._curPosKeyToBinaryTypeDict.ContainsKey(OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectObject.ToString()))
			{
				CommonLogger.Error("[UIAvatarPosLeft.AvatarPageCallback] _curPosKeyToBinaryTypeDict not contain key [" + OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectObject.ToString() + "]");
				return;
			}
			uIObjSubAvatarList.CurBinaryType = SubAvatarCell._curPosKeyToBinaryTypeDict[OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectObject.ToString()];
		}
	}
}
