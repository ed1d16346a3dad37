/*
 * Shows an equip's enhance level against its cap and its reforge count against the maximum, and
 * shows question marks for any item that is not an Equip. Init takes the item and refreshes once;
 * RefreshInfo can be called again after the equip changes.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
	public class ItemLevelReforge : MonoBehaviour
	{
		public UILabel EquipLevel;
		public UILabel ReforgeNum;
		private OBDATEC.Protocol.Equip _equip;
		
		public ItemLevelReforge()
		{
		}
		
		public void Init(OBDATEC.Protocol.ItemBase item)
		{
			if (item is OBDATEC.Protocol.Equip) 
			{
				_equip = (OBDATEC.Protocol.Equip)item;
			} 
			else 
			{
				_equip = null;
			}

			RefreshInfo();
		}
		
		public void RefreshInfo()
		{
			if (_equip == null) 
			{
				if (EquipLevel != null) 
				{
					EquipLevel.text = string.Format("LV.?/?");
				}
				
				if (ReforgeNum != null) 
				{
					ReforgeNum.text = string.Format("?/?");
				}
			} 
			else 
			{
				if (EquipLevel != null) 
				{
					// The cap comes from the reforge table's row for the next reforge step: with
					// ReforgeNum 2, the row for key 3 supplies LevelLimit.
					EquipLevel.text = string.Format("LV.{0}/{1}",
					                                _equip.EnhanceLevel.ToString(),
					                                BaseData<int, ReforgeData>.Data[_equip.ReforgeNum + 1].LevelLimit.ToString());
				}
				
				if (ReforgeNum != null) 
				{
					ReforgeNum.text = string.Format("{0}/{1}",
					                                _equip.ReforgeNum.ToString(),
					                                BaseData<int, EquipData>.Data[_equip.ItemID].ReforgeNum.ToString());
				}
			}
		}
	}
}
