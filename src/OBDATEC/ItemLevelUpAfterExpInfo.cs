/*
 * Animates the enhance experience bar. Init reads the selected equip and the original experience
 * from the MainUIMediator singleton. Update then moves the shown value exp1 toward the equip's
 * current EnhanceExp, held in exp2, on each frame, calling RefreshInfo to redraw the levels, the
 * needed and current experience, the gained amount and the bar fill. CalGetExp sums the experience
 * the chosen materials give. Until Init runs, exp1 and exp2 stay at zero and Update does nothing.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
	public class ItemLevelUpAfterExpInfo : MonoBehaviour
	{
		public UILabel NowLevelLabel;
		public GameObject Arrow;
		public UILabel NextLevelLabel;
		public UILabel ThisLevelExpNeedLabel;
		public UILabel ThisLevelExpNowLabel;
		public UILabel GetExpLabel;
		public UILabel GetExpLabel2;
		public UISprite LevelExpBarSprite;
		private OBDATEC.Protocol.Equip _equip;
		/// <summary>
		/// exp1 is the displayed experience, starting at OrigExp and rising; exp2 is the target,
		/// which is lowered to exp1 once the level cap is reached.
		/// </summary>
		private float exp1;
		private float exp2;
		
		public ItemLevelUpAfterExpInfo()
		{
		}
		
		public void Init()
		{
			if (BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem is OBDATEC.Protocol.Equip) 
			{
				_equip = (OBDATEC.Protocol.Equip)BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem;
				exp1 = BasePlayerInfoMediator<MainUIMediator>.Instance.OrigExp;
				exp2 = _equip.EnhanceExp;
			} 
			else 
			{
				// Only _equip is cleared here; exp1 and exp2 keep their earlier values.
				_equip = null;
			}
		}
		
		public void RefreshInfo()
		{
			if (NowLevelLabel != null) 
			{
				NowLevelLabel.text = string.Format("LV.{0}", BasePlayerInfoMediator<MainUIMediator>.Instance.OrigLevel.ToString());
			}
			
			if (Arrow != null) 
			{
				Arrow.SetActive(true);
			}
			
			if (GetExpLabel != null) 
			{
				GetExpLabel.text = CalGetExp().ToString();
			}
			
			if (GetExpLabel2 != null) 
			{
				// The experience added so far by the animation: with OrigExp 1200 and exp1 at
				// 1850.7, this shows 650.
				GetExpLabel2.text = ((long)exp1 - BasePlayerInfoMediator<MainUIMediator>.Instance.OrigExp).ToString();
			}
			
			// The level and its bounds come from the animated exp1, so they advance as the bar
			// crosses a threshold. GetThisLevelNeedExp(level) is the upper bound, and the previous
			// level's value is the lower one.
			int _enhanceLevel = BasePlayerInfoMediator<MainUIMediator>.Instance.ExpToEnLv(exp1);
			long nextLevelExp = BasePlayerInfoMediator<MainUIMediator>.Instance.GetThisLevelNeedExp(_enhanceLevel);
			long thisLevelExp = BasePlayerInfoMediator<MainUIMediator>.Instance.GetThisLevelNeedExp(_enhanceLevel - 1);
			
			if (NextLevelLabel != null) 
			{
				NextLevelLabel.text = string.Format("LV.{0}", _enhanceLevel.ToString());
			}
			
			if (ThisLevelExpNeedLabel != null) 
			{
				// At a level that cannot go higher, the needed amount shows as dashes.
				if (BasePlayerInfoMediator<MainUIMediator>.Instance.CanEquipLevelUp(_enhanceLevel)) 
				{
					ThisLevelExpNeedLabel.text = nextLevelExp.ToString();
				} 
				else 
				{
					ThisLevelExpNeedLabel.text = "--";
				}
			}
			
			if (ThisLevelExpNowLabel != null) 
			{
				ThisLevelExpNowLabel.text = ((int)exp1).ToString();
			}
			
			if (LevelExpBarSprite != null) 
			{
				// The fill is the share of the current level's span that is covered: with bounds
				// 1000 and 1500 and exp1 at 1250, it is 250 / 500 = 0.5.
				LevelExpBarSprite.fillAmount = (exp1 - thisLevelExp) / (nextLevelExp - thisLevelExp);
			}
		}
		
		void Update()
		{
			// Runs only while the shown value lags the target. Each frame adds one ExpBarFrame-th
			// of the current level's span, so every level takes the same number of frames whatever
			// its size.
			if (exp1 < exp2) 
			{
				int _currentLevel = BasePlayerInfoMediator<MainUIMediator>.Instance.ExpToEnLv(exp1);
				
				if (!BasePlayerInfoMediator<MainUIMediator>.Instance.CanEquipLevelUp(_currentLevel)) 
				{
					// At the cap the target drops to the present value, so this frame's step is
					// clamped back and the animation stops.
					exp2 = exp1;
				}
				
				long nextLevelExp = BasePlayerInfoMediator<MainUIMediator>.Instance.GetThisLevelNeedExp(_currentLevel);
				long thisLevelExp = BasePlayerInfoMediator<MainUIMediator>.Instance.GetThisLevelNeedExp(_currentLevel - 1);
				// Example: a span of 500 with ExpBarFrame 25 gives a step of 20 per frame.
				float changeValue = nextLevelExp - thisLevelExp;
				changeValue /= BasePlayerInfoMediator<MainUIMediator>.Instance.ExpBarFrame;
				
				// A span of zero or less cannot advance, so the value jumps straight to the
				// target.
				if (changeValue <= 0) 
				{
					exp1 = exp2;
					RefreshInfo();
				} 
				else 
				{
					exp1 += changeValue;
					
					if (exp1 > exp2) 
					{
						exp1 = exp2;
					}
					
					RefreshInfo();
				}
			}
		}
		
		private long CalGetExp()
		{
			long totalExp = 0;
			
			// Walks both mediator lists by the same index, so MaterialCountList must be at least
			// as long as MaterialItemList.
			for (int i = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count - 1; i >= 0; --i) 
			{
				OBDATEC.Protocol.ItemBase _item = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList[i];
				int _count = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialCountList[i];
				
				switch (_item.SrcType) 
				{
					// An equip material gives a flat amount from the AccessoryEXP constant row,
					// Value01 to Value05 for qualities 1 to 5, whatever _count is. Other qualities
					// or missing rows add nothing.
					case OBDATEC.Protocol.ItemType.Equip:
						OBDATEC.Protocol.Equip _equip = (OBDATEC.Protocol.Equip)_item;
						
						if (BaseData<string, OBDATEC.Common.Constant>.Data.ContainsKey("AccessoryEXP") &&
						    BaseData<int, EquipData>.Data.ContainsKey(_equip.ItemID)) 
						{
							switch (BaseData<int, EquipData>.Data[_equip.ItemID].Quality) 
							{
								case 1:
									totalExp += BaseData<string, OBDATEC.Common.Constant>.Data["AccessoryEXP"].Value01;
									break;
								
								case 2:
									totalExp += BaseData<string, OBDATEC.Common.Constant>.Data["AccessoryEXP"].Value02;
									break;
								
								case 3:
									totalExp += BaseData<string, OBDATEC.Common.Constant>.Data["AccessoryEXP"].Value03;
									break;
								
								case 4:
									totalExp += BaseData<string, OBDATEC.Common.Constant>.Data["AccessoryEXP"].Value04;
									break;
								
								case 5:
									totalExp += BaseData<string, OBDATEC.Common.Constant>.Data["AccessoryEXP"].Value05;
									break;
							}
						}
						
						break;
					
					// Usable and unusable materials give their table EnhanceExp times the chosen
					// count, multiplied as long: 300 times 4 adds 1200.
					case OBDATEC.Protocol.ItemType.UsableItem:
						OBDATEC.Protocol.Item _itemType = (OBDATEC.Protocol.Item)_item;
						long iExp = BaseData<int, UsableItemData>.Data[_itemType.ItemID].EnhanceExp;
						long iCount = _count;
						totalExp += iExp * iCount;
						break;
					
					case OBDATEC.Protocol.ItemType.UnUsableItem:
						OBDATEC.Protocol.UnUsableltem _unUsableItemType = (OBDATEC.Protocol.UnUsableltem)_item;
						long uExp = BaseData<int, UnUsableItemData>.Data[_unUsableItemType.ItemID].EnhanceExp;
						long uCount = _count;
						totalExp += uExp * uCount;
						break;
				}
			}
			
			return totalExp;
		}
	}
}
