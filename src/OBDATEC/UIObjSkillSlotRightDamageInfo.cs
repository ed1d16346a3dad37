/*
 * Writes a localized damage description for one skill into a label. Assigning SkillID recomputes
 * the text at once. The computation reads the current player's light or dark attack by class,
 * looks up the skill's SkillDamageData and picks format arguments by its DamageShowType. The
 * template comes from the localization key "C" plus the skill ID and always gets five arguments;
 * slots a type doesn't use are filled with "Non-Define". Every lookup failure logs an error and
 * leaves the label empty.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using Common;

namespace OBDATEC
{//>> public class UIObjSkillSlotRightDamageInfo : UIObject
	
	public class UIObjSkillSlotRightDamageInfo : UIObject
	{
		/// <summary>
		/// Filler for unused slots among the five format arguments.
		/// </summary>
		private const string nonDefine = "Non-Define";
		/// <summary>
		/// Percent fields are stored in units of one ten-thousandth, so 2500 means 25%. It is a
		/// float so the division is not integer division.
		/// </summary>
		private const float denominator = 10000f;

		#region Member

		public UILabel DamageInfo;
		private int _skillID;
		
		#endregion
		#region Property
		
		public int SkillID
		{
			get
			{
				return _skillID;
			}
			// setupDamageInfo writes to DamageInfo, so the label must already be assigned, in the
			// inspector or by Start's fallback, before this setter runs.
			set
			{
				_skillID = value;
				setupDamageInfo();
			}
		}
		
		#endregion

		#region MonoBehavior
		
		void Start ()
		{
			if (checkPublicAvailability()) {return;}
		}

		#endregion
		#region private
		
		private bool checkPublicAvailability()
		{
			if (DamageInfo == null)
			{
				// Falls back to a UILabel on the same GameObject. The component is destroyed only
				// if none is found.
				DamageInfo = base.gameObject.GetComponent<UILabel>();
				if (DamageInfo == null)
				{
					Debug.LogError("[UIObjSkillSlotRightDamageInfo.checkPublicAvailability] DamageInfo is null. gameObject.name: " + this.gameObject.name, this.gameObject);
					Destroy(this); return true;
				}
			}
			return false;
		}
		private void setupDamageInfo()
		{
			// IDs of 0 or less mean no skill: the label is cleared without logging.
			if (_skillID > 0)
			{
				if (MainPlayerInfoComponent.Current != null)
				{
					PlayerInfo info = MainPlayerInfoComponent.Current.Info as PlayerInfo;
					if (info != null)
					{
						float TotalAttack = 0f;
						// Class 1 uses ATK_LIGHT and class 2 uses ATK_DARK. Any other class logs
						// an error and clears the label before any skill lookup.
						if (info.PlayerClass == 1)
						{
							TotalAttack = info.CombatInfo.FinalAttrData["ATK_LIGHT"];
						}
						else if (info.PlayerClass == 2)
						{
							TotalAttack = info.CombatInfo.FinalAttrData["ATK_DARK"];
						}
						else
						{
							Debug.LogError("[UIObjSkillSlotRightDamageInfo.setupDamageInfo] Invalid info.PlayerClass. info.PlayerClass: " + info.PlayerClass, this.gameObject);
							DamageInfo.text = string.Empty;
							return;
						}
						if (BaseData<int, SkillDamageData>.Data.ContainsKey(_skillID))
						{
							SkillDamageData SkillDamage = BaseData<int, SkillDamageData>.Data[_skillID];
							int minMainDamage = 0;
							int maxMainDamage = 0;
							int debuffID = 0;
							string damageInfo = string.Empty;
							SpecialFunctionData sfd = null;
							//	用DamageShowType決定內容
							//	一般
							int para1 = SkillDamage.DamageShowPara1;
							int para2 = SkillDamage.DamageShowPara2;
							switch (SkillDamage.DamageShowType)
							{
							case SkillDamageShowType.SkillDamage:
								// Worked example: MinMainDamage 100, MinMainDamagePercent 5000 and
								// TotalAttack 300 give 100 + (int)(300 × 0.5) = 250. The cast
								// truncates any fraction toward zero.
								minMainDamage = SkillDamage.MinMainDamage + (int)(TotalAttack * (SkillDamage.MinMainDamagePercent / denominator));
								maxMainDamage = SkillDamage.MaxMainDamage + (int)(TotalAttack * (SkillDamage.MaxMainDamagePercent / denominator));
								damageInfo = string.Format(Localization.Get("C"+_skillID), minMainDamage, maxMainDamage, nonDefine, nonDefine, nonDefine);
								break;
							case SkillDamageShowType.OtherSkillDamage:
								// para1 is another skill's ID. That skill's damage numbers are
								// used, but the template still comes from this skill's "C" key.
								int otherSkillID = para1;
								if (BaseData<int, SkillDamageData>.Data.ContainsKey(otherSkillID))
								{
									SkillDamage = BaseData<int, SkillDamageData>.Data[otherSkillID];
									minMainDamage = SkillDamage.MinMainDamage + (int)(TotalAttack * (SkillDamage.MinMainDamagePercent / denominator));
									maxMainDamage = SkillDamage.MaxMainDamage + (int)(TotalAttack * (SkillDamage.MaxMainDamagePercent / denominator));
									damageInfo = string.Format(Localization.Get("C"+_skillID), minMainDamage, maxMainDamage, nonDefine, nonDefine, nonDefine);
								}
								else
								{
									Debug.LogError("[UIObjSkillSlotRightDamageInfo.setupDamageInfo] Invalid otherSkillID in SkillDamageData. _skillID: " + _skillID +", otherSkillID: " + otherSkillID, this.gameObject);
									damageInfo = string.Empty;
								}

								break;
							case SkillDamageShowType.MultiSegmentSkillDamage104:
								// Params must hold at least four integers: [0] a value type, [1]
								// the minimum base, [2] the maximum base and [3] one percent
								// shared by both bounds. int.Parse throws on a non-numeric entry.
								sfd = FindSpecialFunction(SPFuncConditionType.CommitSuccess, 104);
								
								if (sfd != null)
								{
									int valuetype = int.Parse(sfd.Params[0]);
									
									int attack = int.Parse(sfd.Params[1]);
									
									int maxattack = int.Parse(sfd.Params[2]);
									
									int per = int.Parse(sfd.Params[3]);
									
									minMainDamage = attack + (int)(TotalAttack * (per / denominator));
									maxMainDamage = maxattack + (int)(TotalAttack * (per / denominator));
									damageInfo = string.Format(Localization.Get("C"+_skillID), minMainDamage, maxMainDamage, valuetype, nonDefine, nonDefine);
								}
								else
								{
									damageInfo = string.Empty;
								}
								break;
							case SkillDamageShowType.DebuffDamage:
								// para1 is a buff ID. The first argument is that buff's CHANCE
								// parameter truncated to int; the second is its
								// MINUS_DODGE_RATE_PERCENT parameter.
								debuffID = para1;
								if (BaseData<int, BuffMainData>.Data.ContainsKey(debuffID))
								{
									float buffdata = SkillCommon.FindParam(BaseData<int, BuffMainData>.Data[debuffID].BuffData[(int)BuffDataFuncType.MINUS_DODGE_RATE_PERCENT], null);
									int input = (int)SkillCommon.FindParam(BaseData<int, BuffMainData>.Data[debuffID].BuffData[(int)BuffDataFuncType.CHANCE], null);
									damageInfo = string.Format(Localization.Get("C"+_skillID), input, buffdata, nonDefine, nonDefine, nonDefine);
								}
								else
								{
									Debug.LogError("[UIObjSkillSlotRightDamageInfo.setupDamageInfo] Invalid debuffID in BuffMainData. _skillID: " + _skillID +", debuffID: " + debuffID, this.gameObject);
									damageInfo = string.Empty;
								}
								break;
							case SkillDamageShowType.SpEffectDamage:
								// Combines this skill's own min and max damage with the buff
								// parameter from para1 and the raw para2.
								minMainDamage = SkillDamage.MinMainDamage + (int)(TotalAttack * (SkillDamage.MinMainDamagePercent / denominator));
								maxMainDamage = SkillDamage.MaxMainDamage + (int)(TotalAttack * (SkillDamage.MaxMainDamagePercent / denominator));
								debuffID = para1;
								if (BaseData<int, BuffMainData>.Data.ContainsKey(debuffID))
								{
									float buffdata = SkillCommon.FindParam(BaseData<int, BuffMainData>.Data[debuffID].BuffData[(int)BuffDataFuncType.MINUS_DODGE_RATE_PERCENT], null);
									damageInfo = string.Format(Localization.Get("C"+_skillID), minMainDamage, maxMainDamage, buffdata, para2, nonDefine);
								}
								else
								{
									Debug.LogError("[UIObjSkillSlotRightDamageInfo.setupDamageInfo] Invalid debuffID in BuffMainData. _skillID: " + _skillID +", debuffID: " + debuffID, this.gameObject);
									damageInfo = string.Empty;
								}
								break;
							case SkillDamageShowType.NonDamage:
								// Shows no damage, only the buff parameter from para1 and the raw
								// para2.
								debuffID = para1;
								if (BaseData<int, BuffMainData>.Data.ContainsKey(debuffID))
								{
									float buffdata = SkillCommon.FindParam(BaseData<int, BuffMainData>.Data[debuffID].BuffData[(int)BuffDataFuncType.MINUS_DODGE_RATE_PERCENT], null);
									damageInfo = string.Format(Localization.Get("C"+_skillID), buffdata, para2, nonDefine, nonDefine, nonDefine);
								}
								else
								{
									Debug.LogError("[UIObjSkillSlotRightDamageInfo.setupDamageInfo] Invalid debuffID in BuffMainData. _skillID: " + _skillID +", debuffID: " + debuffID, this.gameObject);
									damageInfo = string.Empty;
								}
								break;
							case SkillDamageShowType.OtherSkillDamage107:
								// Same as OtherSkillDamage, except the third argument is para2.
								int otherSkillID2 = para1;
								if (BaseData<int, SkillDamageData>.Data.ContainsKey(otherSkillID2))
								{
									SkillDamage = BaseData<int, SkillDamageData>.Data[otherSkillID2];
									minMainDamage = SkillDamage.MinMainDamage + (int)(TotalAttack * (SkillDamage.MinMainDamagePercent / denominator));
									maxMainDamage = SkillDamage.MaxMainDamage + (int)(TotalAttack * (SkillDamage.MaxMainDamagePercent / denominator));
									damageInfo = string.Format(Localization.Get("C"+_skillID), minMainDamage, maxMainDamage, para2, nonDefine, nonDefine);
								}
								else
								{
									Debug.LogError("[UIObjSkillSlotRightDamageInfo.setupDamageInfo] Invalid otherSkillID in SkillDamageData. _skillID: " + _skillID +", otherSkillID: " + otherSkillID2, this.gameObject);
									damageInfo = string.Empty;
								}
								break;
							case SkillDamageShowType.General01:
								// General01 shows only para1. General02 below shows para1 and
								// para2.
								damageInfo = string.Format(Localization.Get("C"+_skillID), para1, nonDefine, nonDefine, nonDefine, nonDefine);
								break;
							case SkillDamageShowType.General02:
								damageInfo = string.Format(Localization.Get("C"+_skillID), para1, para2, nonDefine, nonDefine, nonDefine);
								break;
							default:
								// Unknown show types log an error and produce an empty label.
								Debug.LogError("[UIObjSkillSlotRightDamageInfo.setupDamageInfo] Invalid data.DamageShowType. _skillID: " + _skillID +", data.DamageShowType: "+SkillDamage.DamageShowType, this.gameObject);
								damageInfo = string.Empty;
								break;
							}
							// Set once after the switch, so every case, including the failing
							// ones, updates the label.
							DamageInfo.text = damageInfo;
						}
						else
						{
							Debug.LogError("[UIObjSkillSlotRightDamageInfo.setupDamageInfo] Invalid SkillID in SkillDamageData. _skillID: " + _skillID, this.gameObject);
							DamageInfo.text = string.Empty;
						}
					}
					else
					{
						Debug.LogError("[UIObjSkillSlotRightDamageInfo.setupDamageInfo] info is null.", this.gameObject);
						DamageInfo.text = string.Empty;
					}
				}
				else
				{
					Debug.LogError("[UIObjSkillSlotRightDamageInfo.setupDamageInfo] MainPlayerInfoComponent.Current is null.", this.gameObject);
					DamageInfo.text = string.Empty;
				}
			}
			else
			{
				DamageInfo.text = string.Empty;
			}
		}
		/// <summary>
		/// 根據條件類型和方法類型找到此技能對應的連動方法資料
		/// </summary>
		/// <param name="type">條件類型</param>
		/// <param name="specialFunctionID">方法類型</param>
		/// <returns>對應的連動方法資料</returns>
		private SpecialFunctionData FindSpecialFunction(SPFuncConditionType type, int specialFunctionID)
		{
			// Returns the first entry in this skill's list for the given condition type whose
			// MethodID matches. It logs and returns null when the skill is unknown or nothing
			// matches.
			if (BaseData<int, SkillMainData>.Data.ContainsKey(_skillID))
			{
				List<SpecialFunctionData> specials = BaseData<int, SkillMainData>.Data[_skillID].SpecialFunctions[type];
				if (specials.Count > 0)
				{
					for (int i = 0; i < specials.Count; i++)
					{
						if (specials[i].MethodID == specialFunctionID)
						{
							return specials[i];
						}
					}
				}
				Debug.LogError("[UIObjSkillSlotRightDamageInfo.FindSpecialFunction] Invalid specialFunctionID in SkillMainData.Data[_skillID]. _skillID: " + _skillID +", specialFunctionID: "+specialFunctionID, this.gameObject);
				return null;
			}
			else
			{
				Debug.LogError("[UIObjSkillSlotRightDamageInfo.FindSpecialFunction] Invalid SkillID in SkillMainData. _skillID: " + _skillID, this.gameObject);
				return null;
			}
		}
		
		#endregion
	}
}//<< public class UIObjSkillSlotRightDamageInfo : UIObject
