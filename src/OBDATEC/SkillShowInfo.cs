/*
 * Keeps a static map from skill ID to ShowState that describes how each skill appears in the skill
 * list. UpdateShowableSkills walks every skill in SkillLearnInfo.LearnInfoMap and filters by the
 * owner's class and level. It then picks a state from the learned status, whether the skill is
 * derived, whether it is its family's top level, and whether SkillMediator says it can be learned.
 * Removals are staged in a delete-flag set and insertions in an add-flag map, and both are applied
 * after the loops over SkillShowList.Keys. Existing entries are overwritten directly.
 * GetShowableSkill returns the shown IDs sorted by ShowOrder.
 */
using System.Collections.Generic;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;

namespace OBDATEC{
	public class SkillShowInfo{
		//Skill      存在于ShowList中的技能
		//Learned    技能已被学习
		//Learnable  技能可被学习
		//new        技能是数列第一个技能
		//lvUp       技能在数列中不是第一个
		//pre        技能被学习(Learned),但是更高级的技能可学(learnable)
		//preLern		 技能被学习(Learned),更高级技能有师傅未学(nonLearnable)
		//der        技能被学习(Learned),更高级技能可学(learnable)
		//derived    技能被学习(Learned),更高级技能无师傅未学(nonLearnable)
		//max        技能被学习(Learned),更高级技能不存在


		public enum ShowState{


			new_nonLearnable,
			new_Learnable,
			nonLearnable,
			Learnable,
			lvUp_nonLearnable,
			lvUp_Learnable,
			deri_nonLearnable,
			deri_Learnable,
			allMAX,
			/// <summary>
			/// GetShowState returns this for any ID absent from SkillShowList.
			/// </summary>
			notInShowList,
			neverLearnable,
			preLearnedTag,
		}
		private static Dictionary<int, ShowState> _skillShowList;
	
		public static Dictionary<int,ShowState> SkillShowList{
			get{
				if(_skillShowList == null) InitSkillsShowList();
				return _skillShowList;
			}
		}
		
		static private HashSet<int> DeleteFlagList{
			get{
				if(_deleteFlagList == null) InitDeleteFlagList();
				return _deleteFlagList;
			}
		}
		
		static private Dictionary<int,ShowState> AddFlagList{
			get{
				if(_addFlagList == null) InitAddFlagList();
				return _addFlagList;
			}
		}
		
		static private HashSet<int> _deleteFlagList;
		static private Dictionary<int,ShowState> _addFlagList;
	
		
		
		public static void InitSkillsShowList(){
			if(_skillShowList == null)_skillShowList = new Dictionary<int, ShowState>();
			else _skillShowList.Clear();
		}
		
		public static void InitDeleteFlagList(){
			if(_deleteFlagList == null)_deleteFlagList = new HashSet<int>();
			else _deleteFlagList.Clear();
		}
		
		public static void InitAddFlagList(){
			if(_addFlagList == null)_addFlagList = new Dictionary<int, ShowState>();
			else _addFlagList.Clear();
		}
		
		/// <summary>
		/// Builds a ShowOrder-to-ID map, sorts its keys ascending and reads the IDs in that order;
		/// with a duplicate ShowOrder, the later skill is logged and left out. Example: skill 5
		/// with order 30 and skill 7 with order 10 give [7, 5].
		/// </summary>
		public static List<int> GetShowableSkill(){//返回一个按ShowOrder排序的技能ID列表
			List<int> showableSkill = new List<int>();
			Dictionary<int,int> showOrders = new Dictionary<int, int>();
			List<int> showOrdersKey = new List<int>();
			//SkillShowList中技能ID按ShowOrder排序,存在showOrders和showOrdersKey中
			foreach(int skillID in SkillShowList.Keys){
				if(showOrders.ContainsKey(BaseData<int,SkillLearnData>.Data[skillID].ShowOrder)){
					CommonLogger.Error("[SkillMediator.GetShowableSkill] ShowOrders contains same key ["+BaseData<int,SkillLearnData>.Data[skillID].ShowOrder+"] Value ["+skillID+"]");
					continue;
				}
				showOrders.Add(BaseData<int,SkillLearnData>.Data[skillID].ShowOrder, skillID);
			}
			foreach(int showOrder in showOrders.Keys){
				showOrdersKey.Add(showOrder);
			}
			showOrdersKey.Sort();
			//按ShowOrder的顺序取SkillShowList,存放在showableSkill中(取的是技能ID)
			foreach(int key in showOrdersKey){
				showableSkill.Add(showOrders[key]);
			}
			return showableSkill;
		}
		
		public static ShowState GetShowState(int skillID){
			if(IsShowable(skillID))
				return SkillShowList[skillID];
			return ShowState.notInShowList;
		}
		
		public static bool IsShowable(int skillID){
			return SkillShowList.ContainsKey(skillID);
		}
		public static bool IsDerivation (int skillID) {
			// A nonzero OriSkillID marks a derived skill.
			return !(BaseData<int,SkillLearnData>.Data[skillID].OriSkillID == 0);
		}
		public static void UpdateShowableSkills(){
			foreach(int skillID in SkillLearnInfo.LearnInfoMap.Keys){
				SkillLearnData skillLearnData = BaseData<int,SkillLearnData>.Data[skillID];
				if(!skillLearnData.CareerLimit.Contains((int)BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.PlayerClass)){
					continue;//技能职业筛选
				}
				// The level requirement filters only level-1 skills; higher levels pass whatever
				// the player's level.
				if(skillLearnData.SkillLevel == 1 &&
				BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.PlayerLevel < skillLearnData.PlayerLevelReq){
					continue;//没有达到最低级别的技能列表
				}
				//更新删除标记完成，可以进行增加盘算（AddFlag）
				int skillFamilyID = skillLearnData.SkillFamilyID;
				int skillLv = skillLearnData.SkillLevel;
				bool deletedMajor = false;//现在表中最高级和已学最低级不是同系列,如果有最低级的已学却没有至少1个最高级的已学
				// For a learned skill, lower shown levels of its family are flagged for deletion.
				// If a higher level is already shown, this skill is itself flagged and skipped.
				// The flags are applied only after the loop over the keys.
				if(SkillLearnInfo.LearnInfoMap[skillID].Learned){//如果已学
					foreach(int showableID in SkillShowList.Keys){//则在现在的列表中搜索同系列的技能
						if(skillFamilyID == BaseData<int,SkillLearnData>.Data[showableID].SkillFamilyID )
						{
							if(skillLv > BaseData<int,SkillLearnData>.Data[showableID].SkillLevel){//如果同系列存在较低级的,则标记删除
								_setDeleteFlag(showableID);
							}
							else if(skillLv < BaseData<int,SkillLearnData>.Data[showableID].SkillLevel){
								_setDeleteFlag(skillID);
								deletedMajor = true;
							}
						}
					}
					_doDeleteFlag();
					if(deletedMajor)continue;
				}
				if(SkillLearnInfo.LearnInfoMap[skillID].Learned && IsDerivation (skillID)) {//对于一个前面已经学习的技能
					skillFamilyID = skillLearnData.SkillFamilyID;
					// Reads the prerequisite list of the data entry whose key equals the family ID
					// and removes those skills from the display.
					foreach(int preSkillID in BaseData<int, SkillLearnData>.Data[skillFamilyID].SkillIDPreReq) {//如果是已学技能的衍生技能
						_deleteShowList(preSkillID);
					}
					if(_IsFamilyMAX(skillID)){
						_replaceShowList(skillID, ShowState.allMAX);
					}else{
						_replaceShowList(skillID, ShowState.preLearnedTag);
					}
					_doAddFlag();
				}
				else if(SkillLearnInfo.LearnInfoMap[skillID].Learned) {//已学的非衍生技能
					if(_IsFamilyMAX(skillID)) {//最高级已学，考虑衍生(含不能衍生)
						if(_derivable(skillID)) {
							// When the skill is not yet shown, _setAddFlag keeps the first staged
							// state, so the first demander decides. When it is already shown, each
							// call overwrites and the last demander decides.
							foreach(int demanderID in SkillLearnInfo.SkillDemanders[skillID]) {
								if(BasePlayerInfoMediator<SkillMediator>.Instance.SkillLearnable(demanderID)) {
									_replaceShowList(skillID, ShowState.deri_Learnable);
								}
								else {
									_replaceShowList(skillID, ShowState.deri_nonLearnable);
								}
							}
						}else{//没有衍生技能
							_replaceShowList(skillID, ShowState.allMAX);
						}
					}else{
						_replaceShowList(skillID, ShowState.preLearnedTag);
					}
					_doAddFlag();
				}
				else if(skillLearnData.SkillLevel == 1) {//如果是新技能
					// Example: with a requirement of 10, player level 16 takes the
					// Learnable/nonLearnable states and level 15 takes the new_ states.
					if(BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.PlayerLevel > skillLearnData.PlayerLevelReq+5) {
						if(BasePlayerInfoMediator<SkillMediator>.Instance.SkillLearnable(skillLearnData.SkillID)) {//等级比现有等级大的时候显示已经在学了
							_replaceShowList(skillLearnData.SkillID, ShowState.Learnable);
						}else{
							_replaceShowList(skillLearnData.SkillID, ShowState.nonLearnable);
						}
					}else{
						if(BasePlayerInfoMediator<SkillMediator>.Instance.SkillLearnable(skillLearnData.SkillID)) {//技能等级跟现有等级相当的时候显示未学的状态
							_replaceShowList(skillLearnData.SkillID, ShowState.new_Learnable);
						}
						else {
							_replaceShowList(skillLearnData.SkillID,ShowState.new_nonLearnable);
						}
					}
					_doAddFlag();
				}
				else {//如果是已学技能的更高级
					// A higher, unlearned level is not added itself; instead it changes the state
					// of the learned, shown skill exactly one level below it.
					foreach(int showableID in SkillShowList.Keys){
						if(skillFamilyID == BaseData<int,SkillLearnData>.Data[showableID].SkillFamilyID &&
						   skillLv-1 == BaseData<int,SkillLearnData>.Data[showableID].SkillLevel &&
						   SkillLearnInfo.LearnInfoMap[showableID].Learned)
						{
							if(BasePlayerInfoMediator<SkillMediator>.Instance.SkillLearnable(skillLearnData.SkillID)) {//如果高级技能可学习，则显示可学习
								_replaceShowList(showableID, ShowState.lvUp_Learnable);
							}
							else {
								_replaceShowList(showableID, ShowState.lvUp_nonLearnable);
							}
							// Stopping after the overwrite means enumeration of SkillShowList.Keys
							// does not continue once the dictionary has been written.
							break;
						}
					}
					_doAddFlag();
				}
			}
		}
		
		static void _deleteShowList(int skillID){
			if(IsShowable(skillID))SkillShowList.Remove(skillID);//从显示列表中去除这个技能;
		}
		
		static void _replaceShowList(int skillID, ShowState showStateID){
			// Absent IDs are only staged and appear after _doAddFlag runs; present IDs change at
			// once.
			if(!IsShowable(skillID))_setAddFlag(skillID, showStateID);
			else SkillShowList[skillID] = showStateID;
		}
		
		static bool _derivable(int skillID){//暂时用来处理武器技表和被动技能表
			// A skill counts as derivable only if it is its family's top level and at least one
			// dependent skill has a nonzero OriSkillID.
			if(!_IsFamilyMAX(skillID))return false;
			foreach(int derivationID in SkillLearnInfo.SkillDemanders[skillID]){//查找需要预学此技能的技能ID
				if(IsDerivation (derivationID))return true;//如果发现有师傅的话则表示可衍生
			}
			return false;
		}
		
		static bool _IsFamilyMAX(int skillID){//检查是不是最高级，不存在下一级则返回true
			// Assumes levels of a family use consecutive IDs. Example: 101 and 102 in the same
			// family make 101 not top; 102 is top if 103 is absent or in another family.
			if(BaseData<int,SkillLearnData>.Data.ContainsKey(skillID+1))return BaseData<int,SkillLearnData>.Data[skillID].SkillFamilyID != BaseData<int,SkillLearnData>.Data[skillID+1].SkillFamilyID;
			else return true;
		}
		
		static void _setDeleteFlag(int skillID){
			if(!DeleteFlagList.Contains(skillID))DeleteFlagList.Add(skillID);
		}
		
		static void _doDeleteFlag(){
			foreach(int flaggedID in DeleteFlagList){
				_deleteShowList(flaggedID);
			}
			InitDeleteFlagList();
		}
		
		static void _setAddFlag(int skillID, ShowState showStateID){
			// Only the first staged state for an ID is kept until the flush.
			if(!AddFlagList.ContainsKey(skillID))AddFlagList.Add(skillID, showStateID);
		}
		
		static void _doAddFlag(){
			foreach(int flaggedID in AddFlagList.Keys){
				// Add throws on an existing key; staged IDs were absent from SkillShowList when
				// they were staged.
				SkillShowList.Add(flaggedID,AddFlagList[flaggedID]);
			}
			// Clears the staging map so the next skill starts with nothing pending.
			InitAddFlagList();
		}
		
		
	}
}
