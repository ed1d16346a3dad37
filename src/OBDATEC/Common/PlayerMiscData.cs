/*
 * Declares the string keys and default values for player misc data, role misc data and item base
 * data. The string values, not the constant names, are the dictionary keys, so
 * PlayerInfoMiscDataKey and its DefaultDict must stay in step. Date defaults are DateTime.ToBinary
 * longs. PlayerRoleMiscKey produces its defaults as an encoded NormalDictCodec string rather than
 * a dictionary.
 */
using System.Collections.Generic;
using OBDATEC.Protocol;
using System;

namespace OBDATEC.Common
{
	public class PlayerInfoMiscDataKey
	{
		public const string ItemSlot = "ItemSlot";
		public const string ItemSlotPos = "ItemSlotPos";
		public const string BanTalkUntil = "BanTalkUntil";
		public const string LastRPRewarded = "LastRPRewarded";
		public const string TodayRPReward = "TodayRPReward";
		public const string Hair = "Hair";
		public const string Head ="Head";
		public const string BodyUpper = "BodyUpper";
		public const string BodyLower = "BodyLower";
		public const string Waist = "Waist";
		public const string Back = "Back";
		public const string Weapon = "Weapon";
        public const string WeaponState = "WeaponState";
		public const string AwakeWeapon = "AwakeWeapon";
		public const string IsBaitoStart = "IsBaitoStart";
		public const string DailyQuest = "DailyQuest";
		/// <summary>
		/// Several keys differ from their constant names: CurrentHp is "CURRENT_HP", and
		/// LearningLeftTime, IsLearning and LearningCompleteTime use other words. Changing a string
		/// value changes which dictionary entry the constant refers to.
		/// </summary>
		public const string CurrentHp = "CURRENT_HP";
		public const string CurrentSp = "CURRENT_SP";
		public const string NextGuideQuestID = "NextGuideQuestID";
		public const string UnrewardedMissionItems = "UnrewardedMissionItems";
		public const string UnrewardedMissionCoins = "UnrewardedMissionCoins";
        public const string UnrewardedInteractiveMissionItems = "UnrewardedInteractiveMissionItems";
        public const string LocationData = "LocationData";
        public const string InteractiveOrderReward = "InteractiveOrderReward";
		public const string AwakeAttribute = "AwakeAttribute";
		public const string AtkTraining = "AtkTraining";
		public const string LastCompleteMainStory = "LastCompleteMainStory";
		public const string BossRank = "BossRank";
		public const string AtkTrainingPresent = "AtkTrainingPresent";
		public const string BossRankPresent = "BossRankPresent";
		public const string FriendNameList	= "FriendNameList";
		public const string BlackList = "BlackList";
		public const string LearningCourseID = "LearningCourseID";
        public const string LearningLeftTime = "LearningLeftSeconds";
        public const string IsLearning = "LearningNow";
        public const string LearningCompleteTime = "LearningDoneTime";
		public const string CombatFinalAttrData = "CombatFinalAttrData";
		public const string BaggageNum = "BaggageNum";
		public const string PlayerPosiXCache = "PlayerPosiXCache";
		public const string PlayerPosiYCache = "PlayerPosiYCache";
		public const string PlayerPosiZCache = "PlayerPosiZCache";
		public const string PlayerFactToXCache = "PlayerFactToXCache";
		public const string PlayerFactToYCache = "PlayerFactToYCache";
		public const string PlayerFactToZCache = "PlayerFactToZCache";
		public const string PendingEnchant = "PendingEnchant";
		public const string BeFriendNameList="BeFriendNameList";
		public const string BeBlackList="BeBlackList";
		public const string LastMapDestroyTime = "LastMapDestroyTime";
		/// <summary>
		/// Defaults are built once at type initialization, so LastRPRewarded is one day before the
		/// moment the class is first used, not before each lookup. Equipment slots default to -1,
		/// IsLearning is the string "False" rather than a bool, LearningCompleteTime is a long, and
		/// the position and facing caches are doubles, so readers must unbox or parse with matching
		/// types. ItemSlot and ItemSlotPos have no default here.
		/// </summary>
		public static Dictionary<string, object> DefaultDict = new Dictionary<string, object>()
		{
			{BanTalkUntil, System.DateTime.MinValue.ToBinary()},
			{LastRPRewarded, System.DateTime.Now.AddDays(-1).ToBinary()},
			{TodayRPReward, 0},
			{Hair, -1},
			{Head, -1},
			{BodyUpper, -1},
			{BodyLower, -1},
			{Waist, -1},
			{Back, -1},
			{Weapon, -1},
            {WeaponState,0},
			{AwakeWeapon, -1},
			{IsBaitoStart, 0},
			{DailyQuest, ""},
			{CurrentHp, -1},
			{CurrentSp, -1},
			{NextGuideQuestID, 0},
			{UnrewardedMissionItems, ""},
			{UnrewardedMissionCoins, ""},
            {UnrewardedInteractiveMissionItems, ""},
            {LocationData, ""},
            {InteractiveOrderReward, ""},
			{AwakeAttribute, ""},
			{AtkTraining, ""},
			{LastCompleteMainStory,0},
			{BossRank, ""},
			{AtkTrainingPresent,""},
			{BossRankPresent,""},
			{FriendNameList,""},
			{BlackList,""},
			{LearningCourseID, 0},
			{LearningLeftTime, 0},
			{IsLearning, false.ToString()},
			{LearningCompleteTime, 0L},
			{CombatFinalAttrData,""},
			{BaggageNum, 0},
			{PlayerPosiXCache,0.0},
			{PlayerPosiYCache,0.0},
			{PlayerPosiZCache,0.0},
			{PlayerFactToXCache,0.0},
			{PlayerFactToYCache,0.0},
			{PlayerFactToZCache,0.0},
			{PendingEnchant,""},
			{BeFriendNameList,""},
			{BeBlackList,""},
			{LastMapDestroyTime, System.DateTime.MinValue.ToBinary()},
		};
	}

    /// <summary>
    /// These keys use lower snake case, unlike the other key classes in this file.
    /// </summary>
    public class PlayerRoleMiscKey
    {
        public const string RoleTutorialState = "role_tutorial_state";
        public const string MoodMsg = "mood_msg";
        public const string AvatarParts = "avatar_parts";
        /// <summary>
        /// Builds a fresh dictionary on each call with the given tutorial state and an empty mood
        /// message and avatar parts, then returns it encoded as a string.
        /// </summary>
        public static string genDefaultDictStr(int tutorialState)
		{
            Dictionary<string, object> dataDict = new Dictionary<string, object>()
				{
					{RoleTutorialState, tutorialState},
					{MoodMsg, ""},
					{AvatarParts, ""}
				};

            	return NormalDictCodec.Encode(dataDict);
		}
    }

	public class PlayerItemBaseDataUpdateKey
	{
		public const string RegTime = "reg_time";
		/// <summary>
		/// RegTime defaults to DateTime.MinValue in ToBinary form, matching how the other date
		/// fields here are stored.
		/// </summary>
		public static Dictionary<string, object> DefaultDict = new Dictionary<string, object>()
		{
			{RegTime, System.DateTime.MinValue.ToBinary()}
		};
	}
}
