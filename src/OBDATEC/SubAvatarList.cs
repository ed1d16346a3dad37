/*
 * Shows the sub-avatar slots of one equipment position. Instance returns the loaded panel, or a
 * placeholder created in code if none is loaded yet. Init on the placeholder loads the AvatarSub
 * prefab, and the callback makes the loaded component the real instance, repeats Init on it and
 * destroys the placeholder. On the real instance, Init checks the player's sub-avatar data for the
 * position and then TurnOn plays the opening tween, which fills the list once it finishes. The
 * panel destroys itself on TurnOff or when the main UI closes or returns.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Zenlebex.Framework;

using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
	public class SubAvatarList : MonoBehaviour
	{
		[SerializeField]
		private UILabel _titleLabel;
		[SerializeField]
		private PlayTweenController _playerTween;
		[SerializeField]
		private InfiniteListPopulator _itemPopulator;

		private string _posType;
		private PlayerInfo _playerInfo;

		private static SubAvatarList _instance = null;

		private static SubAvatarList _dummyInstance;

		public static SubAvatarList Instance
		{
			get
			{
				if (SubAvatarList._instance != null)
				{
					return SubAvatarList._instance;
				}
				// The placeholder is created once and reused until the real prefab replaces it.
				if (SubAvatarList._dummyInstance == null)
				{
					GameObject holder = new GameObject("EventList_dummyInstance");
					SubAvatarList._dummyInstance = holder.AddComponent<SubAvatarList>();
				}
				SubAvatarList._dummyInstance.gameObject.SetActive(true);
				return SubAvatarList._dummyInstance;
			}
		}

		public void Init(string posType)
		{
			this._posType = posType;
			SetUpPlayerInfo();
			// Until a prefab has loaded, Init only triggers the load; the loaded instance repeats
			// Init itself.
			if (SubAvatarList._instance == null)
			{
				base.StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(base.gameObject, new ResourceManager.GameObjectCallback(SubAvatarInitCallback), "ResourcesAB/CommonUINew/AvatarSub", "UI Root", true));
				return;
			}
			if (this._playerInfo.NewSubAvaterData.ContainsKey("SubAvatar" + this._posType))
			{
				TurnOn();
				return;
			}
			Debug.LogError("[SubAvatarList.Init] _playerInfo.NewSubAvaterData.ContainsKey(SubAvatar" + this._posType + ")");
		}

		public void TurnOn()
		{
			// Clears any slot selection left over from earlier.
			BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos = new SubAvatarMediator.SubAvatarCellData();
			SetEvent(true);
			SetUpTitle();
			// The list is built only after the opening tween finishes.
			this._playerTween.SetOnFinishedEvent(delegate
			{
				this.ListGenerater();
			});
			this._playerTween.PlayTweeners(true);
		}

		public void TurnOff()
		{
			this._playerTween.SetOnFinishedEvent(delegate
			{
				this.DestroyObject();
			});
			this._playerTween.PlayTweeners(false);
		}

		private void OnDestroy()
		{
			SetEvent(false);
		}

		private void SetUpTitle()
		{
			UIUtility.SetLabelText(this._titleLabel, Localization.Get(AvatarDataType.AvatarNameTable[this._posType]) + " SUB", null);
		}

		private void ListGenerater()
		{
			// Each cell's open level is read by its slot index, so this list needs at least as
			// many entries as there are slots.
			List<int> subAvatarLevelData = SubAvatarUtility.GetSubAvatarLevelData();
			List<SubAvatarCellData> cells = new List<SubAvatarCellData>();
			bool useable = true;
			int slot = 0;
			foreach (KeyValuePair<string, SubAvatarUtility.SubAvatarData> entry in this._playerInfo.NewSubAvaterData["SubAvatar" + this._posType])
			{
				SubAvatarCellData cell = new SubAvatarCellData
				{
					SlotCount = slot,
					ItemPos = entry.Value.ItemPos,
					OpenLevel = subAvatarLevelData[slot],
					PosType = this._posType,
					IsUseable = (useable && entry.Value.ItemPos != -2)
				};
				// After the first empty or locked entry, every later slot is not usable. For
				// example, entries item, item, -1, -1 give usable flags true, true, true, false.
				// Locked (-2) entries are never usable.
				if (entry.Value.ItemPos == -1 || entry.Value.ItemPos == -2)
				{
					useable = false;
				}
				cells.Add(cell);
				slot++;
			}
			ArrayList itemGeneraterData = new ArrayList(cells);
			if (this._itemPopulator != null)
			{
				this._itemPopulator.InitTableView(itemGeneraterData);
			}
		}

		private void SubAvatarInitCallback(GameObject downloadedGameObject, List<object> paraObj)
		{
			if (downloadedGameObject != null)
			{
				SubAvatarList._instance = downloadedGameObject.GetComponent<SubAvatarList>();
				// Init runs again on the loaded instance, which now takes the TurnOn path because
				// _instance is set.
				SubAvatarList._instance.Init(this._posType);
				Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(SubAvatarList._dummyInstance.gameObject, false);
				return;
			}
			Debug.LogError("[ItemList.InitItemListCallback] downloadedGameObject is null.");
		}

        private void SetUpPlayerInfo()
		{
            this._playerInfo = MainPlayerInfoComponent.Current.PlayerInfo;
		}

		private void SetEvent(bool isSet)
		{
			if (isSet)
			{
				BasePlayerInfoMediator<MainUIMediator>.Instance.OnMainUIClose += new System.Action(this.DestroyObject);
				BasePlayerInfoMediator<MainUIMediator>.Instance.OnMainUIReturn += new System.Action(this.DestroyObject);
				return;
			}
			// Removing with a new delegate still detaches the earlier subscription, because
			// delegates compare equal when their target and method match.
			BasePlayerInfoMediator<MainUIMediator>.Instance.OnMainUIClose -= new System.Action(this.DestroyObject);
			BasePlayerInfoMediator<MainUIMediator>.Instance.OnMainUIReturn -= new System.Action(this.DestroyObject);
		}

		private void DestroyObject()
		{
			Object.Destroy(base.gameObject);
		}
	}
}
