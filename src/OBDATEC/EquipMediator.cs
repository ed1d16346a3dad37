/*
 * Tracks which backpack slot fills each equip position and keeps a table of the enchant IDs and
 * levels granted by worn equips. Init marks every EquipPosType as empty (-1). SendEquipOperation
 * records the operation and asks the server to act. The server's answer arrives in
 * ReceiveEquipSlotUpdate, which updates the slot, the equip's EquipingPos and the enchant table,
 * then fires both callbacks along with the last operation sent. Items are looked up in
 * ContainerMediator's backpack, so a newly equipped item has to be in the backpack before its slot
 * update arrives.
 */
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
	public class EquipMediator : BasePlayerInfoMediator<EquipMediator>
	{
		/// <summary>
		/// Set by SendEquipOperation and passed on by ReceiveEquipSlotUpdate; it holds whichever
		/// operation was sent last.
		/// </summary>
		private EquipOperation _curOperation;

		/// <summary>
		/// For each position, the backpack slot of the equip it held before its latest replacement;
		/// -1 until then.
		/// </summary>
		private Dictionary<int, int> _oldEquipItemPosDict;
		//記錄每個裝備位放著的裝備所在背包格子placePos;
		//EquipInfo[EquipPosType] = placePos
		private Dictionary<int, int> _equipInfo;
		//記錄附魔效果
		//附魔ID對應等級
		private Dictionary<int, int> _enchantTable;

		public System.Action<EquipPosType> OnEquipSlotUpdateCallback = (type) => {};

		/// <summary>
		/// Equip slot update callback<EquipPosType, EquipOperation, int:itemPos>
		/// </summary>
		public System.Action<EquipPosType, EquipOperation, int> OnEquipSlotUpdateIncludeItemPosCallback = (EquipPosType type, EquipOperation op, int itemPos) => {};

		public Dictionary<int, int> EquipInfo{get{return _equipInfo;}}

		public Dictionary<int, int> OldEquipItemPosDict{get{ return _oldEquipItemPosDict;}}
		public Dictionary<int, int> EnchantTable { get{ return _enchantTable; }}

		#region Public Override Method----------------------------------------------

		/// <summary>
		///   初始化
		/// </summary>
		public override void Init()
		{
			OnEquipSlotUpdateCallback = (type) => {};
			_oldEquipItemPosDict = new Dictionary<int, int>();
			_equipInfo = new Dictionary<int, int>();
			_enchantTable = new Dictionary<int, int>();

			foreach(EquipPosType type in System.Enum.GetValues(typeof(EquipPosType)))
			{
				// Every position starts at -1, so GetEquipInPos returns null until a slot update
				// arrives.
				_equipInfo.Add((int)type, -1);
				_oldEquipItemPosDict.Add((int)type, -1); 
			}
		}
		#endregion

		#region Public Method-------------------------------------------------------

		/// <summary>
		/// 装备槽装备改变
		/// </summary>
		/// <param name="equipPos">string格式的装备槽</param>
		/// <param name="itemPos">背包格子编号</param>
		public void ReceiveEquipSlotUpdate(string equipPos, int itemPos)
		{
			// equipPos must be an EquipPosType name; otherwise Enum.Parse throws
			// ArgumentException.
			EquipPosType type = (EquipPosType)System.Enum.Parse(typeof(EquipPosType), equipPos);
			Equip oldEquip = GetEquipInPos(type);
			Equip newEquip = null;

			if(itemPos != -1)
			{
				// An itemPos of -1 means the position is being emptied.
				newEquip = (Equip)BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(ContainerMediator.BackPack, itemPos);
			}

			//當旧的装备存在時
			if(oldEquip != null)
			{
				//记录旧装备之前的背包栏位置
				_oldEquipItemPosDict[(int)type] = oldEquip.Container.ContainerPos;
				oldEquip.EquipingPos.Remove(equipPos);

				foreach(var enchan in oldEquip.EnchantOnEquipData)
				{
					if(_enchantTable.ContainsKey(enchan.EnchantID))
					{
						_enchantTable.Remove(enchan.EnchantID);
					}
				}	
				// Equips still worn in other positions keep granting their enchants.
				foreach(EquipPosType otherType in System.Enum.GetValues(typeof(EquipPosType)))
				{
					// The old equip's enchants have just been removed, so those still given by
					// equips in other positions are added back; this position is skipped because
					// _equipInfo still points to the old equip.
					Equip otherEquip = otherType == type ? null : GetEquipInPos(otherType);
					if(otherEquip == null)
					{
						continue;
					}
					foreach(var enchan in otherEquip.EnchantOnEquipData)
					{
						if(!_enchantTable.ContainsKey(enchan.EnchantID))
						{
							_enchantTable.Add(enchan.EnchantID, enchan.EnchantLV);
						}
					}
				}
			}

			//當新的裝備存在時
			if(newEquip != null)
			{
				newEquip.EquipingPos.Add(equipPos);
				foreach(var enchan in newEquip.EnchantOnEquipData)
				{
					if(!_enchantTable.ContainsKey(enchan.EnchantID))
					{
						// The first equip to supply an enchant ID sets its level, and later equips
						// with the same ID do not overwrite it.
						_enchantTable.Add(enchan.EnchantID, enchan.EnchantLV);
					}
				}	
			}

			//置換新的装备
			_equipInfo[(int)type] = itemPos;
			//派發事件
			OnEquipSlotUpdateCallback(type);
			OnEquipSlotUpdateIncludeItemPosCallback(type, _curOperation, itemPos);
		}

		public void SendEquipOperation(EquipOperation op,Equip equip)
		{
			if(_ownerInfo != null)
			{
				_curOperation = op;
				// Sends the operation, the equip position from EquipData for this item, and the
				// equip's backpack slot.
				_ownerInfo.SendRPCEquipOperation((int)op,EquipData.Data[equip.ItemID].EquipPos,equip.Container.ContainerPos);
			}
			else
			{
				CommonLogger.Error("[EquipMediator.SendEquipOperation] Owner is null");
			}
		}
		/// <summary>
        /// 是否可裝備
        /// </summary>
		public bool CanEquip(int equipID)
		{
			// Needs the player's level to reach LevelLimit and the player's class to equal
			// CareerLimit exactly.
			if(_ownerInfo.PlayerLevel >= EquipData.Data[equipID].LevelLimit && 
			   _ownerInfo.PlayerClass == EquipData.Data[equipID].CareerLimit)
			{
				return true;
			}
			return false;
		}

		public Equip GetEquipInPos(EquipPosType posType)
		{
			if(_equipInfo[(int)posType] != -1)
			{
				return (Equip)BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem
				(ContainerMediator.BackPack, _equipInfo[(int)posType]);
			}
			else
			{
				return null;
			}
		}

		public EquipPosType GetEquipPosTypeByItemID(int itemID)
		{
			if(!EquipData.Data.ContainsKey(itemID))
			{
				CommonLogger.Error("[EquipMediator.GetEquipPosTypeByItemID] EquipData not contain key [" + itemID + "]");
				// An unknown item ID is logged and falls back to AccAnkle.
				return EquipPosType.AccAnkle;
			}

			return (EquipPosType)EquipData.Data[itemID].EquipPosType; 
		}
		#endregion Public
	}
}
