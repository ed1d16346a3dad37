/*
 * Keeps the client's copy of the player's item containers (backpack and warehouse) in step with
 * the server, and sends item requests such as drop, decompose, enhance, reforge, enchant, enchant
 * pick and manufacture through the owner's RPCs. Init resets every callback to a no-op and builds
 * the containers. Server-pushed add and remove results are applied by ReceiveAddItem and
 * ReceiveRemoveItem. Until OwnerInitDone runs, send requests are ignored, callbacks are held back
 * and received items are gathered so their icon atlases can be loaded in one pass. A drop or
 * decompose request records what was sent in _dropData, and the next add or remove consumes it in
 * CheckDropData to show a message and fire RemoveItemCallbackNew.
 */
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using TouchScript.Gestures;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;

namespace OBDATEC
{
	public class ContainerMediator : BasePlayerInfoMediator<ContainerMediator>
	{
		/// <summary>
		/// Dictionary key of the backpack container; EquipMediator also uses it to look up equipped
		/// items.
		/// </summary>
		public const string BackPack = "BackPack";
		/// <summary>
		///   懶初始化：是否已調用OwnerInitDone
		/// </summary>
		protected bool _ownerInitDone = false;

		/// <summary>
		///   裝備資料庫
		/// </summary>
		protected List<ItemBase> _itemList;


		/// <summary>
		///   容器集合
		/// </summary>
		protected Dictionary<string, BaseContainer> _containers;

		protected Dictionary<string, int> _equipInfo;

		/// <summary>
		/// Pending drop, decompose or item-use record. Type None (the enum's first member, so also
		/// the default) means nothing is pending.
		/// </summary>
		CacheDropData _dropData = new CacheDropData();

		/// <summary>
		/// Each callback starts as an empty lambda so it can be invoked without a null check; Init
		/// replaces them all again, which drops any earlier subscribers.
		/// </summary>
		public System.Action OnInitCallBack = () => {};

		public System.Action AddItemCallback = () => {};

		public System.Action RemoveItemCallback = () => {};

		/// <summary>
		/// Receives ItemID, ItemNum and DropNum from the pending drop data.
		/// </summary>
		public System.Action<int,int,int> RemoveItemCallbackNew = (a, b, c) => {};

		public System.Action<int> EnchanCallback = (a) => {};

		public System.Action<int> EnhaneCallback = (a) => {};

		public System.Action<int> PickCallback = (a) => {};

		public System.Action PickFinishCallback = () => {};

		public System.Action OnExpandBaggageCallback = () => {};

		/// <summary>
		///   背包容量
		/// </summary>
		public int BaggageNum 
		{
			get;
			set;
		}
		#region Override
		/// <summary>
		/// Each container is initialised with its own dictionary key as its name, so ContainerName
		/// matches the key used by the receive methods.
		/// </summary>
		public override void Init()
		{
			_ownerInitDone = false;
			OnInitCallBack = () => {};
			AddItemCallback = () => {};
			RemoveItemCallback = () => {};
			RemoveItemCallbackNew = (a, b, c) => {};
			EnchanCallback = (a) => {};
			EnhaneCallback = (a) => {};
			PickCallback = (a) => {};
			PickFinishCallback = () => {};
			OnExpandBaggageCallback = () => {};
			_itemList = new List<ItemBase>();

			//添加容器
			_containers = new Dictionary<string, BaseContainer>();
			_containers.Add(BackPack, new BackpackContainer());
			_containers.Add("WareHouse", new BaseContainer());
			foreach(string containerName in _containers.Keys)
			{
				_containers[containerName].Init(containerName);
			}
		}
		#endregion



		/// <summary>
		///   丟棄物品
		/// </summary>
		/// <param name="item">裝備</param>
		public void SendRemoveItem(ItemBase item, int dropNum)
		{
			if(_ownerInfo == null)
			{
				CommonLogger.Error("[BaseConatinerMediator.SendRemoveItem] Owner is null");
				return;
			}

			// Requests made before OwnerInitDone are dropped without a log.
			if(_ownerInitDone)
			{
				_dropData.Type = CacheDropData.BusinessType.Drop;
				_dropData.ItemID = item.ItemID;
				_dropData.ItemNum = item.GetItemNum();
				// A dropNum of 0 is cached as 1 so the message counts at least one item; the RPC
				// below is sent the dropNum as passed.
				_dropData.DropNum = dropNum == 0 ? 1 : dropNum;
				_ownerInfo.SendRPCDropItem(item.Container.ContainerName, item.Container.ContainerPos, dropNum);			
				MainUIMediator.Instance.OnItemBtnSelected(null);
			}
		}

		/// <summary>
		/// 分解時専用方法
		/// </summary>
		/// <param name="item"></param>
		public void SendRemoveAvatarItem(ItemBase item)
		{
			if(_ownerInfo == null)
			{
				CommonLogger.Error("[BaseConatinerMediator.SendRemoveAvatarItem] Owner is null");
				return;
			}
			
			if(_ownerInitDone)
			{
				// Decompose always counts a single item; CheckDropData shows no system message for
				// this type but still fires RemoveItemCallbackNew.
				_dropData.Type = CacheDropData.BusinessType.Decompose;
				_dropData.ItemID = item.ItemID;
				_dropData.ItemNum = 1;
				_dropData.DropNum = 1;
				_ownerInfo.SendRPCDecomposeAvatar(item.Container.ContainerName, item.Container.ContainerPos);	
				MainUIMediator.Instance.OnItemBtnSelected(null);
			}
		}

		/// <summary>
		/// 傳送裝備強化指令
		/// </summary>
		/// <param name="itemPos"></param>
		/// <param name="itemPosList"></param>
		public void SendStrengEquip(int itemPos, int[] itemPosList)
		{
			if(_ownerInfo != null)
			{
				// Sends the target equip's position together with the positions of the material
				// items.
				_ownerInfo.SendRPC((byte)PlayerInfoRPC.EnhanceEquip, itemPos, itemPosList);
			}
		}

		/// <summary>
		/// 傳送裝備重鑄指令
		/// </summary>
		/// <param name="item"></param>
		public void SendRecastingEquip(long[] item)
		{
			if(_ownerInfo != null)
			{
				// Reforge, enchant, enchant pick and manufacture all use the MiscCmd RPC, which
				// takes a subcommand id, the long array and an empty string.
				_ownerInfo.SendRPC((byte)PlayerInfoRPC.MiscCmd, (int)PlayerInfoRPC_MiscCmd.Reforge, item, string.Empty);
			}
		}

		/// <summary>
		/// 傳送裝備附魔指令
		/// </summary>
		/// <param name="item"></param>
		public void SendEnchanEquip(long[] item)
		{
			if(_ownerInfo != null)
			{
				_ownerInfo.SendRPC((byte)PlayerInfoRPC.MiscCmd, (int)PlayerInfoRPC_MiscCmd.Enchant, item, string.Empty);
			}
		}
		
		/// <summary>
		/// 傳送裝備拔魔指令
		/// </summary>
		/// <param name="item"></param>
		public void SendPickEquip(long[] item)
		{
			if(_ownerInfo != null)
			{
				_ownerInfo.SendRPC((byte)PlayerInfoRPC.MiscCmd, (int)PlayerInfoRPC_MiscCmd.EnchantPick, item, string.Empty);
			}
		}

		/// <summary>
		/// 傳送製造指令
		/// </summary>
		/// <param name="item"></param>
		public void SendManufactureEquip(long[] item)
		{
			if(_ownerInfo != null)
			{
				_ownerInfo.SendRPC((byte)PlayerInfoRPC.MiscCmd, (int)PlayerInfoRPC_MiscCmd.Manufacture, item, string.Empty);
			}
		}

		/// <summary>
		///   此方法由EntitySync在回客戶端才掉用
		/// </summary>
		public void ReceiveRemoveItem(string containerName, int itemPos)
		{
			// An unknown container is logged and ignored, and any pending drop data stays cached.
			if(_containers.ContainsKey(containerName))
			{
				//將物品取下
				_containers[containerName].Remove(itemPos);
				//丟棄，分解物品廣播
				CheckDropData();
				//執行委派
				if(_ownerInitDone)
				{
					RemoveItemCallback();
				}
			}
			else
			{
				CommonLogger.Error("[BaseConatinerMediator.ReceiveRemoveItem] Container: [" + containerName + "] is not exist");
			}
		}

		/// <summary>
		///   此方法由EntitySync在回客戶端才掉用
		/// </summary>
		public void ReceiveAddItem(string containerName, int itemPos, string itemData) 
		{		
			if(_ownerInfo == null)
			{
				CommonLogger.Error("[ContainerMediator.ReceiveAddItem] Owner is null");
				return;
			}

			// Item data arrives as JSON text; if it fails to parse, the method returns before any
			// container is changed.
			ItemBase item = ItemCodec.Decode(itemData, ItemCodecType.JSON);

			if(item == null)
			{
				CommonLogger.Error("ContainerMediator.ReceiveAddItem] Item parse error");
				return;
			}

			if(_itemList != null)
			{
				// Before OwnerInitDone, this collects the item for atlas preloading.
				_itemList.Add(item);
			}		
			//將物品放入
			_containers[containerName].Add(item, itemPos);
			//丟棄，分解物品廣播
			CheckDropData();

			//檢查是否需設定藥水介面
			CheckPotionState(item);
			//執行委派
			if(_ownerInitDone)
			{
				// After init, a newly added equip becomes the main UI's selected item.
				if(item is Equip)
				{
					MainUIMediator.Instance.SelectItem = item;
				}

				AddItemCallback();
			}
		}

		/// <summary>
		///   此方法由EntitySync在回客戶端才掉用
		/// </summary>
		public override void OwnerInitDone()
		{		
			// The flag is set first so that code run from the callbacks already sees init as done;
			// AddItemCallback then refreshes once for every item gathered so far.
			_ownerInitDone = true;
			AddItemCallback();
			OnInitCallBack();
			HashSet<string> atlasNameSet = new HashSet<string>();

			// On a second call the list is already null, so only the callbacks run.
			if(_itemList == null)
			{
				return;
			}

			foreach(ItemBase item in _itemList)
			{
				int itemType = (int)ItemDataUtility.GetItemType(item.ItemID);
				string atlasName = ItemDataUtility.GetAtlasName(itemType, item.ItemID);
				// The local set stops the same missing atlas from being requested again when
				// several items share it within this pass.
				if(!UIAtlasLoader.IsContainAtlas(atlasName) && !atlasNameSet.Contains(atlasName))
				{
					atlasNameSet.Add(atlasName);
					StartCoroutine(UIAtlasLoader.LoadAtlas(atlasName, this));
				}
			}

			atlasNameSet.Clear();
			atlasNameSet = null;
			// Clearing and nulling the list means later ReceiveAddItem calls stop collecting.
			_itemList.Clear();
			_itemList = null;
		}

		public int GetContainerMaxSize(string containerName)
		{
			// This and GetItemCount index the dictionary directly, so an unknown name throws
			// KeyNotFoundException.
			return _containers[containerName].MaxSize;
		}

		public int GetItemCount(string containerName)
		{
			return _containers[containerName].CurItemCount;
		}

		public int GetItemID(string containerName, int itemPos)
		{
			if(!_containers.ContainsKey(containerName))
			{
				// Returns -1 both for an unknown container and for an empty slot.
				return -1;
			}

			ItemBase item = _containers[containerName].GetItem(itemPos);

			return (item == null) ? -1 : item.ItemID;
		}
		/// <summary>
		///   外部讀取物品方法
		/// </summary>
		/// <param name="itemPos">位置</param>
		/// <returns>物品</returns>
		public ItemBase GetItem(string containerName, int itemPos)
		{
			if(!_containers.ContainsKey(containerName))
			{
				CommonLogger.Error("[ContainerMediator.GetItem] Container: [" + containerName + "] is not exist!");
				return null;
			}

			return _containers[containerName].GetItem(itemPos);
		}

		/// <summary>
		/// 取得容器
		/// </summary>
		/// <returns>The container.</returns>
		/// <param name="containerName">容器名.</param>
		public T GetContainer<T>(string containerName) where T:BaseContainer
		{
			// _containers stays null until Init runs.
			if(_containers == null)
			{
				CommonLogger.Error("[BaseConatinerMediator.GetContainer] Container: [" + containerName + "] is not initialized");
				return default(T);
			}

			if(_containers.ContainsKey(containerName))
			{
				// The cast throws InvalidCastException if the container is not a T; BackPack holds
				// a BackpackContainer and WareHouse a plain BaseContainer.
				return (T)_containers[containerName];
			}

			CommonLogger.Error("[BaseConatinerMediator.GetContainer] Container: [" + containerName + "] is not exist");
			return default(T);
		}

		/// <summary>
		///   取得物品個數
		/// </summary>
		/// <param name="itemID">物品ID</param>
		/// <returns>個數</returns>
		public int GetItemNum(int itemID, ItemFilterType filterType)
		{
			// Adds up the stack counts of every backpack item in the filter that has this ID; for
			// example, stacks of 5 and 3 give 8.
			var backpack = GetContainer<BackpackContainer>(BackPack);
			var itemList = backpack.GetItemList(filterType);
			int total = 0;
			for(int i = 0; i < itemList.Count; i++)
			{
				var item = itemList[i] as ItemBase;
				if(item.ItemID == itemID)
				{
					total += item.GetItemNum();
				}
			}
			return total;
		}

		/// <summary>
		/// 檢查裝備是否可以升星
		/// </summary>
		public bool CanEquipLevelUp(Equip equip)
		{
			if(equip == null)
			{
				return false;
			}

			// The level must be below three caps: the number of exp entries for the item's
			// quality, its EquipLevelLimit, and the LevelLimit of the next reforge tier. With no
			// tier row for ReforgeNum + 1 the result is false. For example, level 10 with caps 20,
			// 15 and 10 fails, because 10 < 10 is false.
			if(equip.EnhanceLevel < EquipExpData.DataDictExp[(byte)EquipData.Data[equip.ItemID].Quality].Count &&
				equip.EnhanceLevel < EquipData.Data[equip.ItemID].EquipLevelLimit &&
			   ReforgeData.Data.ContainsKey(equip.ReforgeNum + 1) &&
			   equip.EnhanceLevel < ReforgeData.Data[equip.ReforgeNum + 1].LevelLimit)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Caches a one-item Drop record so the add or remove that follows using an item shows its
		/// message.
		/// </summary>
		public void SetDropDataOnUsingItem(int itemID, int itemNum)
		{
			_dropData.Type = CacheDropData.BusinessType.Drop;
			_dropData.ItemID = itemID;
			_dropData.ItemNum = itemNum;
			_dropData.DropNum = 1;
		}
		#region PrivateMethod

		/// <summary>
		/// 檢查是否需要顯示丟棄或分解訊息
		/// </summary>
		private void CheckDropData()
		{
			//如果丟棄或分解
			if(_dropData.Type != CacheDropData.BusinessType.None)
			{
				//如果是丟棄
				if(_dropData.Type == CacheDropData.BusinessType.Drop)
				{
					//顯示訊息
					ItemButtonUtility.DisplaySystemMessage(_dropData.ItemID, _dropData.ItemNum <= _dropData.DropNum ? _dropData.ItemNum : _dropData.DropNum);
				}
				// For a Drop, the message above shows the smaller of ItemNum and DropNum (stack 5,
				// drop 3 gives 3; stack 2, drop 5 gives 2).
				if(_ownerInitDone)
				{
					RemoveItemCallbackNew(_dropData.ItemID, _dropData.ItemNum, _dropData.DropNum);
				}

				// The record is reset to None, so the cached data is used by only one add or
				// remove.
				_dropData = new CacheDropData();
			}
		}

		/// <summary>
		/// 檢查特定物品是否可以變更介面藥水設定
		/// </summary>
		/// <param name="item">Item.</param>
		private void CheckPotionState(ItemBase item)
		{
			if(MainPlayerInfoComponent.IsCurrentNull())
			{
				CommonLogger.Error("[ContainerMediator.ReceiveAddItem] MainPlayerInfoComponent is null");
				return;
			}
			//批取PlayerInfo

			PlayerInfo info = MainPlayerInfoComponent.Current.Info as PlayerInfo;
			//批取PotionType
			PotionType potionType = ItemDataUtility.GetPotionType(item.ItemID);
			// The key joins the player name and the potion type name; if PlayerPrefs has it, a
			// slot choice was saved before.
			string key = info.PlayerName + potionType.ToString();
			// The PotionType value doubles as the hotkey slot index, and -1 means the item is not
			// a potion.
			int itemSlot = (int)potionType;
			//如果沒有藥水
			if(itemSlot == -1)
			{
				return;
			}

			if(!info.ItemSlotPosInfo.ContainsKey(itemSlot))
			{
				CommonLogger.Error("ContainerMediator.ReceiveAddItem] info.ItemSlotPosInfo not contain key [" + itemSlot + "]");
				return;
			}

			//取得目前格子的藥水物品ID
			int curPotionItemID = info.ItemSlotInfo[itemSlot];

			//取得目前格子的藥水物品位置
			int curPotionPos = info.ItemSlotPosInfo[itemSlot];

			//如果現在熱鍵格是空的並且沒有儲存過 || 是當前設定的藥水
			if(curPotionPos == -1 && !PlayerPrefsAdapter.HasKey(key) || item.ItemID == curPotionItemID)
			{
				// Because && binds tighter than ||, the slot is taken when it is empty and has no
				// saved key, or when the item matches the slot's current potion; the local info is
				// updated first and then sent to the server.
				info.ItemSlotInfo[itemSlot] = item.ItemID;
				info.ItemSlotPosInfo[itemSlot] = item.Container.ContainerPos;
				SkillMediator.Instance.SendChangeItemSlot(itemSlot, item.ItemID, item.Container.ContainerPos);
			}
		}
		#endregion

		/// <summary>
		/// As a struct, this is reset by assigning a fresh value, which zeroes every field and sets
		/// Type to None.
		/// </summary>
		public struct CacheDropData
		{
			#region Public Member
			public int ItemID;
			
			public int ItemNum;
			
			public int DropNum;

			public BusinessType Type;

			#endregion

			#region Enum
			public enum BusinessType
			{
				None,
				Drop,
				Decompose
			}
			#endregion
		}


	}
}
