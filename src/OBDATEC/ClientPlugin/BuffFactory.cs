using System;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework.ProtocolContract;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
	public static class BuffFactory
	{
		public delegate void BuffTextDelegate(BuffMainData data);
		
		/// <summary>
		/// Unknown IDs are ignored. A live buff with the same ID only has its timer reset, with no
		/// second Affect; a removed one still waiting to be purged is replaced by a new buff.
		/// Floating text is shown in both cases.
		/// </summary>
		public static void CreateBuff(int buffID, ICharacterBase character, double remainTime = 0)
		{
			if(BaseData<int, BuffMainData>.Data.ContainsKey(buffID))
			{
				var data = BaseData<int, BuffMainData>.Data[buffID];
				var chaBuffCollection = character.BuffContainer;
				if (chaBuffCollection == null) return;
				if(chaBuffCollection.ContainsKey(buffID) && !chaBuffCollection[buffID].IsRemoveable())
				{
					var buff = chaBuffCollection[buffID];
					var timerBuff = buff.GetInfo<TimerBuff>() as TimerBuff;
					//Tutorial Set
					bool isTutorial = false;
					
					// The buff family "10331000" during the tutorial (OnTutorial == 1) gives the
					// timer its tutorial mode.
					if(0 == data.BuffData[(int)BuffMainDataParam.FamilyID].CompareTo("10331000") && AvatarHelper.Instance.OnTutorial == 1)
					{
						isTutorial = true;
					}
					
					timerBuff.ResetTimer(isTutorial);
				}
				else
				{
					CreateBuff(data,character,remainTime);
				}
				character.SetBuffFloatingText(data);
			}
		}
		
		/// <summary>
		/// Only runs RemoveAffect; the entry stays in BuffContainer, and BuffInfo marks itself
		/// removeable.
		/// </summary>
		public static void DestroyBuff(int buffID, ICharacterBase character)
		{
			if (!BaseData<int, BuffMainData>.Data.ContainsKey(buffID))
				return;
			
			var data = BaseData<int, BuffMainData>.Data[buffID];
			var chaBuffCollection = character.BuffContainer;
			if(chaBuffCollection != null && chaBuffCollection.ContainsKey(buffID))
			{
				var buff = chaBuffCollection[buffID];
				buff.RemoveAffect();
			}
		}
		
		private static void CreateBuff(BuffMainData data,ICharacterBase character,double remainTime)
		{
			var buff = new BuffInfo(data,character);
			
			var fx = new BuffFX(data, character);
			buff.AddComponent(fx);
			
			var removeType = new BuffRemoveType(data);
			buff.AddComponent(removeType);
			
			//Tutorial Set
			bool isTutorial = false;
			
			if(0 == data.BuffData[(int)BuffMainDataParam.FamilyID].CompareTo("10331000") && AvatarHelper.Instance.OnTutorial == 1)
			{
				isTutorial = true;
			}
			
			// The timer gets remainTime together with the server time difference in seconds.
			var timer = new TimerBuff(buff.IntervalAffect, buff.RemoveAffect,
			                          data, remainTime,
			                          CalendarComponent.Instance.ServerDateTimeDiff.TotalSeconds, isTutorial);
			buff.AddComponent(timer);
			
			var allowType = new BuffAllowType(data, character);
			buff.AddComponent(allowType);
			
			// Affect runs before the buff is added, so the container does not yet hold this buff
			// while its effects start. A removed buff of the same ID is replaced.
			buff.Affect();
			
			character.BuffContainer[int.Parse(data.BuffData[(int)BuffMainDataParam.ID])] = buff;
		}
	}//end of class BuffFactory
}
