/*
 * Tracks which skills from BaseData<int,SkillLearnData> are learned and which can be learned next.
 * On first access it builds a map from skill ID to state object and a reverse map from each skill
 * to the skills that list it as a prerequisite. It also builds a learnable list, seeded with
 * skills that have no prerequisites. Marking a skill learned also marks all of its prerequisites
 * learned, adds any dependent skill whose prerequisites are now complete, and drops the skill
 * itself from the learnable list. GetLearnableSkill filters that list by player level and class.
 */
using System.Collections.Generic;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC{
	public class SkillLearnInfo{
		public int ID;
		/// <summary>
		/// Only InitLearnInfoMap seeds this list; the LearnableSkills getter on its own yields an
		/// empty list.
		/// </summary>
		static List<int> _learnableSkills;
		static Dictionary<int, SkillLearnInfo> _learnInfoMap;
		static Dictionary<int, HashSet<int>> _skillDemanders;
		private bool _learned;
		private SkillLearnData _learnData;
	
		
		public SkillLearnInfo(SkillLearnData learnData){
			ID = learnData.SkillID;
			_learned = false;
			_learnData = learnData;
		}
		
		public static Dictionary<int,SkillLearnInfo> LearnInfoMap{
			get{
				if(_learnInfoMap == null) InitLearnInfoMap();
				return _learnInfoMap;
			}
		}
		
		public static Dictionary<int, HashSet<int>> SkillDemanders{
			get{
				if(_skillDemanders == null) InitSkillDemanders();
				return _skillDemanders;
			}
		}
		
		public static List<int> LearnableSkills{
			get{
				if(_learnableSkills == null){
					_learnableSkills = new List<int>();
				}
				return _learnableSkills;
			}
		}
		
		public bool Learned{
			get{
				return _learned;
			}
		}
		
		public SkillLearnData LearnData{
			get
			{
				return _learnData;
			}
		}
		
		public bool PreSkillLearned{
			get{
				foreach(int skillID in _learnData.SkillIDPreReq){
					// Returns true when there are no prerequisites; a prerequisite ID missing from
					// LearnInfoMap throws KeyNotFoundException.
					if(!LearnInfoMap[skillID].Learned) return false;
				}
				return true;
			}
		}
		
		public static void InitSkillDemanders(){//把单线关系反转为复线关系,建立从技能到其解锁技能的反向查找map    => Sword到Double
			_skillDemanders = new Dictionary<int, HashSet<int>>();
			foreach(int _skillID in BaseData<int,SkillLearnData>.Data.Keys){
				// Every skill gets an entry first, so SkillDemanders[ID] works even for skills
				// nothing depends on. Example: skill 20 requiring {10, 11} adds 20 to the sets for
				// 10 and 11.
				_skillDemanders.Add(_skillID, new HashSet<int>());
			}
			foreach(SkillLearnData _skillLearnData in BaseData<int,SkillLearnData>.Data.Values){
				foreach(int _preSkillID in _skillLearnData.SkillIDPreReq){
					// A prerequisite ID that is not a key in the data throws here.
					_skillDemanders[_preSkillID].Add(_skillLearnData.SkillID);
				}
			}
		}
		
		public static void InitLearnInfoMap(){//把从技能到数据的Map(BaseData)映射为带状态的从技能ID到技能信息的Map
			_learnInfoMap = new Dictionary<int, SkillLearnInfo>();
			_learnableSkills = new List<int>();
			foreach(SkillLearnData skillLearnData in BaseData<int,SkillLearnData>.Data.Values){
				_learnInfoMap.Add(skillLearnData.SkillID, new SkillLearnInfo(skillLearnData));
				if(skillLearnData.SkillIDPreReq.Count == 0) LearnableSkills.Add(skillLearnData.SkillID);
			}
		}
		
		public static void SetLearned(int skillID){//设置技能可学及师傅技能已学
			SkillLearnInfo skillLearnInfo = LearnInfoMap[skillID];
			skillLearnInfo.SetLearned();
		}
		
		public static List<int> GetLearnableSkill(PlayerInfo playerInfo){
			List<int> showableSkill = new List<int>();
			for(int i=0;i<LearnableSkills.Count;i++){
				SkillLearnData skillLearnData = LearnInfoMap[LearnableSkills[i]]._learnData;
				if(skillLearnData.PlayerLevelReq <= playerInfo.PlayerLevel && skillLearnData.CareerLimit.Contains((int)playerInfo.PlayerClass)){
					showableSkill.Add(skillLearnData.SkillID);
				}
			}
			return showableSkill;
		}
		
		void SetLearned(){
			// The early return stops the recursion when several skills share a prerequisite.
			if(_learned) return;
			_learned = true;
			
			foreach(int demanderID in SkillDemanders[ID]){
				// The check runs after _learned is set, so this skill already counts toward each
				// dependent's PreSkillLearned.
				if(LearnInfoMap[demanderID].PreSkillLearned && !LearnableSkills.Contains(demanderID)){
					LearnableSkills.Add(demanderID);
				}
			}
			
			foreach(int mentorID in _learnData.SkillIDPreReq){
				LearnInfoMap[mentorID].SetLearned();
			}
			
			if(LearnableSkills.Contains(ID))LearnableSkills.Remove(ID);
		}
	}
}
