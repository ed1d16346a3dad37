/*
 * Tracks per-player quest completion as bit flags packed into long arrays, and also computes
 * mission ranks and reward drops. A quest ID is mapped by its start behavior into one of three ID
 * ranges and turned into a zero-based index. That index is split into an array element (index /
 * 60) and a bit within it (index % 60), and the set, clear and test methods all share this
 * mapping. Ranking looks up the scene's thresholds and dispatches on its ranking type. Rewards are
 * rolled per random-data ID and appended into a RewardContainer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework.Util;
using LitJson;
using OBDATEC;
using OBDATEC.Common;
using Protocol = OBDATEC.Protocol;

namespace Common
{
    public class QuestUtility
    {
        /// <summary>
        /// Shared by every reward roll, and seeded from a new Guid's hash so the sequence differs
        /// between runs.
        /// </summary>
        private static System.Random _randomControl = new System.Random(Guid.NewGuid().GetHashCode());
        /// <summary>
        /// Only 60 of a long's 64 bits carry flags, so bit positions stay in 0..59.
        /// </summary>
        public static int FlagNUMPERELEMENT = 60;

        private static int questNORMALIDBASE = 40101000;
        public static int QuestNORMALIDSIZE = 5000;
        /// <summary>
        /// 5000 / 60 is 83, so the array holds 84 longs; index 4999 lands in element 83, bit 19.
        /// </summary>
        public static int QuestNORMALARRAYSIZE = (QuestNORMALIDSIZE/FlagNUMPERELEMENT) + 1;

        private static int questDAILYIDBASE = 40150000;
        public static int QuestDAILYIDSIZE = 10000;
        /// <summary>
        /// 10000 / 60 is 166, giving 167 longs for daily indexes 0..9999.
        /// </summary>
        public static int QuestDAILYARRAYSIZE = (QuestDAILYIDSIZE / FlagNUMPERELEMENT) + 1;

        private static int questBRANCHIDBASE = 40160000;
        public static int QuestBRANCHIDSIZE = 10000;
        /// <summary>
        /// Branch IDs 40160000..40169999 map to indexes 0..9999, in the same layout as daily flags.
        /// </summary>
        public static int QuestBRANCHARRAYSIZE = (QuestBRANCHIDSIZE / FlagNUMPERELEMENT) + 1;      

        /// <summary>
        /// Rounds up so every index below size gets a bit: size 5000 gives 83 full longs plus one
        /// for the remaining 20, 84 in all. Size 0 gives an empty array.
        /// </summary>
        public static long[] GenQuestFlagArray(int size)
        {
            int arraySize = size/FlagNUMPERELEMENT;
            int mod = size%FlagNUMPERELEMENT;
            if (mod != 0) arraySize++;                  
            long[] flags = new long[arraySize];
            for (int i = 0; i < arraySize; i++) flags[i] = 0;            
            return flags;
        }

        /// <summary>
        /// Sets the quest's bit and reports which element changed and its new value, so the caller
        /// can store just that element. Both out values stay -1 whenever it returns false: for an
        /// ID outside the behavior's range, an element past the array end, or a bit already set.
        /// </summary>
        public static bool SetQuestFlagArrayByIndex(int questType, int questID, long[] tarArray, out int ptrArray, out long ptrVal)
        {            
            ptrArray = -1;            
            ptrVal = -1;

            int index = _questIdToIndex(questID, questType);
            if (index < 0)
            {
                CommonLogger.Error("[QuestUtility.SetQuestFlagArrayByIndex] invalid questID. questID: " + questID + ", questType: " + questType);
                return false;                
            }

            // Example: normal quest 40101125 gives index 125, which is element 2, bit 5.
            ptrArray = index/FlagNUMPERELEMENT;
            int ptr = index%FlagNUMPERELEMENT;
            if (ptrArray > tarArray.Length - 1)
            {
                CommonLogger.Error("[QuestUtility.SetQuestFlagArrayByIndex] out of array range. ptrArray: " + ptrArray + ", (tarArray.Length - 1): " + (tarArray.Length - 1));
                return false;
            }

            //確保沒被設定過
            long curFlagVal = tarArray[ptrArray];
            // Refusing an already-set bit is what lets the addition below act as a bit set; adding
            // the same power of two twice would carry into the next bit.
            if (_isQuestFlagIndexOnSubLong(ptr, curFlagVal))
            {
                CommonLogger.Debug("[QuestUtility.SetQuestFlagArrayByIndex] already set. questID: " + questID + ", questType: " + questType);
                return false;
            }

            //設定
            tarArray[ptrArray] = tarArray[ptrArray] + (long)Math.Pow(2, ptr);
            ptrVal = tarArray[ptrArray];
            return true;
        }

        /// <summary>
        /// Clears the quest's bit with the same index mapping and out values as the set method, -1
        /// on failure. An element past the array end, or a bit that is not set, returns false
        /// without logging.
        /// </summary>
        public static bool SetQuestFlagArrayOffByIndex(int questType, int questID, long[] tarArray, out int ptrArray, out long ptrVal)
        {
            ptrArray = -1;
            ptrVal = -1;

            int index = _questIdToIndex(questID, questType);
            if (index < 0)
            {
                CommonLogger.Error("[QuestUtility.SetQuestFlagArrayByIndex] invalid questID. questID: " + questID + ", questType: " + questType);
                return false;
            }

            ptrArray = index/FlagNUMPERELEMENT;
            int ptr = index%FlagNUMPERELEMENT;
            if (ptrArray > tarArray.Length - 1) return false;

            //確保有被設定
            long curFlagVal = tarArray[ptrArray];
            // The bit must be set so that the subtraction below clears only that bit instead of
            // borrowing from higher ones.
            if (!_isQuestFlagIndexOnSubLong(ptr, curFlagVal)) return false;

            //設定
            tarArray[ptrArray] = tarArray[ptrArray] - (long)Math.Pow(2, ptr);
            ptrVal = tarArray[ptrArray];
            return true;
        }

        /// <summary>
        /// Tests the bit without changing the array. An element beyond the array's length reads as
        /// not set, so a shorter stored array simply reports later quests as off.
        /// </summary>
        public static bool IsQuestFlagIndexOn(int questBehavior, int questID, long[] tarArray)
        {
            int index = _questIdToIndex(questID, questBehavior);
            if (index < 0)
            {
                CommonLogger.Error("[QuestUtility.IsQuestFlagIndexOn] invalid questID. questID: " + questID + ", questBehavior: " + questBehavior);
                return false;
            }

            int ptrArray = index/FlagNUMPERELEMENT;
            int ptr = index%FlagNUMPERELEMENT;

            if (ptrArray > tarArray.Length - 1) return false;

            long curFlagVal = tarArray[ptrArray];
            return _isQuestFlagIndexOnSubLong(ptr, curFlagVal);
        }

        /// <summary>
        /// Copies the integer reward map into an object-valued map, boxing each int; the overload
        /// below reverses it.
        /// </summary>
        public static Dictionary<string, object> CurrencyRewardTrans(Dictionary<string, int> currencyReward)
        {
            var result = new Dictionary<string, object>();
            foreach (var pair in currencyReward)
            {
                result.Add(pair.Key, pair.Value);
            }
            return result;
        }

        /// <summary>
        /// Unboxes each value with a direct int cast, so every value must be a boxed int; a boxed
        /// long, a double or a string throws InvalidCastException.
        /// </summary>
        public static Dictionary<string, int> CurrencyRewardTrans(Dictionary<string, object> currencyReward)
        {
            var result = new Dictionary<string, int>();
            foreach (var pair in currencyReward)
            {
                result.Add(pair.Key, (int)pair.Value);
            }
            return result;
        }

        /// <summary>
        /// Returns the quest's offset within the ID range chosen by its start behavior, or -1 if
        /// the ID falls outside that range. Normal, NPC, item and pre-NPC starts share
        /// 40101000..40105999, and root-branch uses 40160000..40169999. Every other behavior value
        /// falls to the daily range 40150000..40159999. Example: 40150061 under a daily behavior
        /// gives 61 (element 1, bit 1), while the same ID under a normal behavior gives -1.
        /// </summary>
        private static int _questIdToIndex(int questID, int questType)
        {
            int idBase = 0; //行為的主辨別ID
            int idBase2 = 0; //行為的從屬辨別ID
            
            switch (questType)
            {
                case (int) EnumQuests.QuestStartBehavior.QSB_NORMAL:
                case (int) EnumQuests.QuestStartBehavior.QSB_NPC:
                case (int) EnumQuests.QuestStartBehavior.QSB_ITEM:
                case (int) EnumQuests.QuestStartBehavior.QSB_PRE_NPC:
                    idBase = questNORMALIDBASE;
                    idBase2 = questNORMALIDBASE + QuestNORMALIDSIZE - 1;
                    if (questID >= idBase && questID <= idBase2)
                    {
                        return questID - idBase;
                    }
                    break;

                case (int)EnumQuests.QuestStartBehavior.QSB_ROOT_BRANCH:
                    idBase = questBRANCHIDBASE;
                    idBase2 = questBRANCHIDBASE + QuestBRANCHIDSIZE - 1;
                    if (questID >= idBase && questID <= idBase2)
                    {
                        return questID - idBase;
                    }
                    break;

                default:
                    idBase = questDAILYIDBASE;
                    idBase2 = questDAILYIDBASE + QuestDAILYIDSIZE - 1;
                    if (questID >= idBase && questID <= idBase2)
                    {
                        return questID - idBase;
                    }
                    break;
            }
            return -1;
        }

        /// <summary>
        /// Positions outside 0..59 count as not set instead of being shifted, since C# masks a long
        /// shift count to its low 6 bits.
        /// </summary>
        private static bool _isQuestFlagIndexOnSubLong(int ptr, long srcLong)
        {
            if (!(ptr < FlagNUMPERELEMENT)) return false;
            if (ptr < 0) return false;
            long bit = (long)1 << ptr;            
            return ((bit & srcLong) == 0) ? false : true;
        }


        /// <summary>
        /// 時間排名
        /// </summary>
        /// <param name="data"></param>
        /// <param name="scene"></param>
        /// <returns></returns>
        private static int RankingByTime(JsonData data, SceneMain scene)
        {
            try
            {
                var rank = (int)RankType.RANKFAIL;
                // Times in (RankS, RankA] give A, times in (RankA, RankB] give B, and times above
                // RankB give C, so a lower time ranks better. With RankS 60, RankA 90 and RankB
                // 120, a time of 100 gives B.
                var nowTime = (int)data["Time"];
                if (nowTime > scene.RankS && nowTime <= scene.RankA)
                {
                    rank = (int)RankType.RANKA;
                }
                else if (nowTime > scene.RankA && nowTime <= scene.RankB)
                {
                    rank = (int)RankType.RANKB;
                }
                else if (nowTime > scene.RankB)
                {
                    rank = (int)RankType.RANKC;
                }

                return rank;
            }
            catch
            {
                // A missing or non-integer Time field throws above and ends as rank C, not
                // RANKFAIL.
                return (int)RankType.RANKC;
            }
        }

        /// <summary>
        /// 擊殺排名
        /// </summary>
        /// <param name="data"></param>
        /// <param name="scene"></param>
        /// <returns></returns>
        private static int RankingByKillCount(JsonData data, SceneMain scene)
        {
            try
            {
                var rank = (int)RankType.RANKFAIL;
                var nowKillCount = (int)data["KillCount"];
                // Kill count reads the thresholds in the other direction, so more kills rank
                // higher: [RankA, RankS) is A, [RankB, RankA) is B and below RankB is C. With
                // RankS 50, RankA 30 and RankB 10, 35 kills give A.
                if (nowKillCount < scene.RankS && nowKillCount >= scene.RankA)
                {
                    rank = (int)RankType.RANKA;
                }
                else if (nowKillCount < scene.RankA && nowKillCount >= scene.RankB)
                {
                    rank = (int)RankType.RANKB;
                }
                else if (nowKillCount < scene.RankB)
                {
                    rank = (int)RankType.RANKC;
                }

                return rank;
            }
            catch
            {
                // As with time ranking, any failure reading KillCount yields C.
                return (int)RankType.RANKC;
            }
        }

        /// <summary>
        /// Hit數排名
        /// </summary>
        /// <param name="data"></param>
        /// <param name="scene"></param>
        /// <returns></returns>
        private static int RankingByHitCount(JsonData data, SceneMain scene)
        {
            try
            {
                var rank = (int)RankType.RANKFAIL;
                var nowHitCount = (int)data["HitCount"];
                // Same bands as time ranking, so fewer hits rank better: with RankS 0, RankA 5 and
                // RankB 10, 7 hits give B.
                if (nowHitCount > scene.RankS && nowHitCount <= scene.RankA)
                {
                    rank = (int)RankType.RANKA;
                }
                else if (nowHitCount > scene.RankA && nowHitCount <= scene.RankB)
                {
                    rank = (int)RankType.RANKB;
                }
                else if (nowHitCount > scene.RankB)
                {
                    rank = (int)RankType.RANKC;
                }

                return rank;
            }
            catch
            {
                return (int)RankType.RANKC;
            }
        }

        /// <summary>
        /// 算出關卡排名
        /// </summary>
        /// <param name="data">玩家結算資料</param>
        /// <returns></returns>
        public static int CalculateRank(JsonData data)
        {
            var rank = (int)RankType.RANKFAIL;
            // The scene row is found by the MissionID in the settlement data. Its RankType picks
            // which field is scored, and RankS/RankA/RankB supply the thresholds.
            var scene = BaseData<int, SceneMain>.Data[(int)data["MissionID"]];
            switch (scene.RankType)
            {
                //時間排名
                case (int)RankingType.Time:
                    rank = RankingByTime(data, scene);
                    break;

                //擊殺排名
                case (int)RankingType.KillCnt:
                    rank = RankingByKillCount(data, scene);
                    break;

                //Hit數排名
                case (int)RankingType.HitCnt:
                    rank = RankingByHitCount(data, scene);
                    break;

                case (int)RankingType.None:
                    rank = (int)RankType.RANKFAIL;
                    break;
            }
            // A ranking type matching none of the cases also returns RANKFAIL.
            return rank;
        }

        /// <summary>
        /// 計算PVP排名
        /// </summary>
        /// <param name="playerTeamGuid">此玩家的隊伍Guid</param>
        /// <param name="teamScore">比賽分數</param>
        /// <returns></returns>
        public static int CalculateRankForPVP(Guid playerTeamGuid, Dictionary<Guid, int> teamScore)
        {
            var rank = (int)PVPRankType.RankFail;
            // Stays 0 if the player's team Guid is not a key, so the player is then compared as
            // having scored 0.
            int nowScore = 0;

            //先取得player的TeamScore
            foreach (var key in teamScore)
            {
                if (playerTeamGuid == key.Key)
                {
                    nowScore = key.Value;
                    break;
                }
            }

            //比較雙方隊伍
            foreach (var key in teamScore)
            {
                //自己
                if (playerTeamGuid == key.Key)
                {
                    continue;
                }
                //敵方
                else
                {
                    // Each opponent overwrites rank, so the result reflects the last opponent
                    // enumerated; in a two-team match that is the head-to-head result. If the
                    // player's team is the only key, rank stays RankFail.
                    if (nowScore > key.Value)
                    {
                        rank = (int)PVPRankType.RankA;
                    }
                    else if (nowScore == key.Value)
                    {
                        rank = (int)PVPRankType.RankDraw;
                    }
                    else if (nowScore < key.Value)
                    {
                        rank = (int)PVPRankType.RankB;
                    }
                }
            }

            return rank;
        }

        #region 結算獎勵

        /// <summary>
        /// 獎勵Container
        /// </summary>
        public class RewardContainer
        {
            /// <summary>
            /// 獎勵資料（送給ClinetSide）
            /// </summary>
            public JsonData RewardDataForClient;

            /// <summary>
            /// 獎勵資料（相關對象的ID）
            /// </summary>
            public List<object> RewardDataCache;
                        
            /// <summary>
            /// Key是CoinType,Value是Count
            /// </summary>
            public Dictionary<string, int> CurrencyReward;

            /// <summary>
            /// 另計算互動獎勵：獎勵資料（送給ClinetSide）
            /// </summary>
            public JsonData InteractiveRewardDataForClient;

            /// <summary>
            /// 另計算互動獎勵：獎勵資料（相關對象的ID）
            /// </summary>
            public List<object> InteractiveRewardDataCache;

            /// <summary>
            /// 玩家職業（決定是否有武器時裝道具掉落）
            /// </summary>
            public byte PlayerClass;

            /// <summary>
            /// 玩家性別（決定是否有時裝道具掉落）
            /// </summary>
            public byte PlayerGender;


            /// <summary>
            /// Both caches start with the scene ID, so the reward triples (ID, count, icon name)
            /// appended later follow it. Both client lists start as empty JSON arrays so that Add
            /// appends elements. CurrencyReward starts empty and collects coins from normal and
            /// interactive rewards alike.
            /// </summary>
            public RewardContainer(int sceneMain, byte playerClass, byte playerGender)
            {
                RewardDataForClient = new JsonData();
                RewardDataForClient.SetJsonType(JsonType.Array);
                RewardDataCache = new List<object> { sceneMain };

                InteractiveRewardDataForClient = new JsonData();
                InteractiveRewardDataForClient.SetJsonType(JsonType.Array);
                InteractiveRewardDataCache = new List<object> { sceneMain };
                
                CurrencyReward = new Dictionary<string, int>();

                PlayerClass = playerClass;
                PlayerGender = playerGender;
            }
        }

        /// <summary>
        /// 處理掉落獎勵分贓（發獎勵用）
        /// </summary>
        /// <param name="normalRewardIDList">DB表格：QuestAcceptableInfo接任獎勵ID列表</param>        
        /// <param name="interactiveRewardIDList">DB表格：QuestAcceptableInfo互動獎勵ID列表</param>        
        /// <param name="rewardContainer">獎勵Container</param>
        public static void RewardHandler(List<int> normalRewardIDList, List<int> interactiveRewardIDList, ref RewardContainer rewardContainer)
        {
            // One calculation container is reused for every ID. Class, gender and CurrencyReward
            // are set once, so coins from both lists add into the same
            // rewardContainer.CurrencyReward dictionary.
            var caculateContainer = new RewardCaculateContainer();            
            caculateContainer.PlayerClass = rewardContainer.PlayerClass;
            caculateContainer.PlayerGender = rewardContainer.PlayerGender;            
            caculateContainer.CurrencyReward = rewardContainer.CurrencyReward;

            foreach (var i in normalRewardIDList)
            {
                // The outputs point at the normal lists here and at the interactive lists in the
                // loop below. Each ID rolls independently, and a repeated ID rolls again.
                caculateContainer.RewardDataForClient = rewardContainer.RewardDataForClient;
                caculateContainer.RewardDataCache = rewardContainer.RewardDataCache;
                RandomRewardCaculate(i, caculateContainer);
            }
            
            foreach (var i in interactiveRewardIDList)
            {
                caculateContainer.RewardDataForClient = rewardContainer.InteractiveRewardDataForClient;
                caculateContainer.RewardDataCache = rewardContainer.InteractiveRewardDataCache;
                RandomRewardCaculate(i, caculateContainer);
            }
        }

        /// <summary>
        /// 結算獎勵計算用Container
        /// </summary>
        private class RewardCaculateContainer
        {
            /// <summary>
            /// These fields only reference a RewardContainer's lists and dictionary, so writes
            /// through them change that container.
            /// </summary>
            public JsonData RewardDataForClient;
            public List<object> RewardDataCache;
            public Dictionary<string, int> CurrencyReward;
            public byte PlayerClass;
            public byte PlayerGender;
        }

        private static void RandomRewardCaculate(int randomDataID, RewardCaculateContainer rewardContainer)
        {
            // An ID missing from MissionReward.RandomData logs an error and adds nothing.
            if (MissionReward.RandomData.ContainsKey(randomDataID))
            {
                var rewards = MissionReward.RandomData[randomDataID];
                // The roll is uniform in 1..10000. Rates are cumulative, and a row wins once the
                // running total reaches the roll. For example, rates 3000 and 7000 give the first
                // row rolls 1..3000. At most one row is awarded per ID. If the rates add up to
                // less than 10000, the highest rolls give nothing.
                var rand = _randomControl.Next(1, 10001);

                int rate = 0;
                
                for (var i = 0; i < rewards.Count; i++)
                {
                    var r = rewards[i];                    
                    rate += r.Rate;
                    if (rate >= rand)
                    {
                        // The winning row's items pass through SetItemBonus, which filters them by
                        // class and gender before listing them.
                        for (var z = 0; z < r.RewardItems.Count; z++)
                        {
                            SetItemBonus(rewardContainer, r.RewardIconName, r.RewardItems[z]);
                        }

                        for (var j = 0; j < r.RewardCoins.Count; j++)
                        {
                            var coin = r.RewardCoins[j];
                            // Coin IDs map to currency key strings through RewardPropsMap. An
                            // unmapped ID is logged and skipped, and the row's remaining coins
                            // still apply.
                            if (!global::OBDATEC.Protocol.PlayerAccumulatePropBase.RewardPropsMap.ContainsKey(coin.ID))
                            {
                                CommonLogger.Error("[QuestUtility.OnBonus] invalid coin.Type = " + coin.ID);
                                continue;
                            }

                            // Counts add up per currency key, so 100 and 50 silver from two IDs
                            // give 150.
                            if (!rewardContainer.CurrencyReward.ContainsKey(global::OBDATEC.Protocol.PlayerAccumulatePropBase.RewardPropsMap[coin.ID]))
                            {
                                rewardContainer.CurrencyReward.Add(global::OBDATEC.Protocol.PlayerAccumulatePropBase.RewardPropsMap[coin.ID], coin.Count);
                            }
                            else
                            {
                                rewardContainer.CurrencyReward[global::OBDATEC.Protocol.PlayerAccumulatePropBase.RewardPropsMap[coin.ID]] += coin.Count;
                            }

                            // Only silver is also added to the displayed reward list and cache;
                            // other currencies appear only in CurrencyReward.
                            if (coin.ID == (int)global::OBDATEC.Protocol.PlayerAccumulatePropBase.PropConstant.Silver)
                            {
                                SetupUIShowRewardInfo(rewardContainer, r.RewardIconName, coin);
                            }
                        }
                        
                        break;
                    }
                }
            }
            else
            {
                CommonLogger.Error("[QuestUtility.addRandomReward] invalid randomDataID in MissionReward.RandomData. randomDataID" + randomDataID);
            }
        }

        /// <summary>
        /// 設定獎勵道具
        /// </summary>
        /// <param name="caculateContainer"></param>
        /// <param name="rewardIconName">NPC頭像</param>
        /// <param name="reward">獎勵道具ID及數量</param>
        private static void SetItemBonus(RewardCaculateContainer caculateContainer, string rewardIconName, MissionReward.Reward reward)
        {
            // Checked in order: the usable and unusable item tables (always granted), then
            // equipment, then avatar groups. An ID found in none of them is dropped without a log.
            var canAdd = false;
            if (BaseData<int, UsableItemData>.Data.ContainsKey(reward.ID) ||
                BaseData<int, UnUsableItemData>.Data.ContainsKey(reward.ID))
            {
                canAdd = true;
            }
            else if (BaseData<int, EquipData>.Data.ContainsKey(reward.ID))
            {
                var equipData = BaseData<int, EquipData>.Data[reward.ID];
                // Equipment is granted only on an exact class match.
                if (equipData.CareerLimit == caculateContainer.PlayerClass)
                {
                    canAdd = true;
                }
            }
            else if (BaseData<int, AvatarGroupData>.Data.ContainsKey(reward.ID))
            {
                // The player's gender picks the avatar entry. Either a Gender other than None or a
                // Career equal to the class is enough, and a null entry grants nothing.
                var avatarData = AvatarGroupData.GetAvatarDataByGender(reward.ID, caculateContainer.PlayerGender);
                if (avatarData != null && avatarData.Gender != (int)AVATAR_MODE.None)
                {
                    canAdd = true;
                }
                //如果是裝備物件，還要去判斷職業
                if (avatarData != null && avatarData.Career == caculateContainer.PlayerClass)
                {
                    canAdd = true;
                }
            }

            if (canAdd)
            {
                SetupUIShowRewardInfo(caculateContainer, rewardIconName, reward);
            }
        }

        /// <summary>
        /// Appends one reward to both outputs: a JSON object for the client, and three consecutive
        /// cache entries (ID, Count, icon name). The experience and point fields are always written
        /// as 0.
        /// </summary>
        private static void SetupUIShowRewardInfo(RewardCaculateContainer caculateContainer, string rewardIconName, MissionReward.Reward reward)
        {
            var rewardItemInfo = new JsonData();
            rewardItemInfo["ID"] = reward.ID;
            rewardItemInfo["Count"] = reward.Count;
            rewardItemInfo["RewardIconName"] = rewardIconName;

            rewardItemInfo["Exp"] = 0;
            rewardItemInfo["InteractiveExp"] = 0;
            rewardItemInfo["JobExp"] = 0;
            rewardItemInfo["ActivePoint"] = 0;

            caculateContainer.RewardDataForClient.Add(rewardItemInfo);
            caculateContainer.RewardDataCache.Add(reward.ID);
            caculateContainer.RewardDataCache.Add(reward.Count);
            caculateContainer.RewardDataCache.Add(rewardIconName);
        }
        #endregion
    }
}
