/*
 * Shared routines that turn reward table rows into display data for the reward models.
 * GetCurrentRewardList selects rows from SystemRewardData by billboard type, subtype and an
 * optional condition. SetMissionRewardList and GetRewardContent turn a row's mission rewards into
 * a localized text of names and counts, and GetRewardRankSubContent formats the row's rank range.
 * CheckRewardCompletionStatus, with the private CheckSelfRankState, decides whether the player's
 * rank or percent falls in a row's range. It uses a flag owned by the caller, so only the first
 * matching cell in a model is marked.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zenlebex.Framework.Logging;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
    /// <summary>
    /// Carries one comparison: CheckType picks the rule, Rank and Persent are the player's values,
    /// and Condition1 and Condition2 are the row's range bounds.
    /// </summary>
    public struct RewardCheckParam
    {
        public int CheckType;
        public int Rank;
        public double Persent;
        public float Condition1;
        public float Condition2;

        public RewardCheckParam(int checkType, int rank, double persent, float condition1, float condition2)
        {
            this.CheckType = checkType;
            this.Rank = rank;
            this.Persent = persent;
            this.Condition1 = condition1;
            this.Condition2 = condition2;
        }
    }

    public static class RewardModelHelper
    {
        private const string _zero = "0";
        private const string _emptyField = "EmptyField";
        private const string _lineFeed = "\n";
        private const string _comma = "、";
        private const string _itemCount = " x {0}";

        public static void CheckRewardCompletionStatus(int checkType, ref bool isFinishdReward, RewardModelCell modelCell, RewardCheckParam checkParam)
        {
            // Check type 0 also records the row's first bound as the cell's group and shows the
            // sub-rank icon, whether or not the player matches.
            if (checkType == 0)
            {
                modelCell.RewardGroup = (int)checkParam.Condition1;
                modelCell.IsOpenSubRankIcon = true;
            }

            // The flag is passed by ref and kept by the caller across cells, so once one cell
            // matches, no later cell in the same model is tested or marked.
            if (!isFinishdReward && CheckSelfRankState(checkParam))
            {
                isFinishdReward = true;
                modelCell.IsFinishedReward = true;
            }
        }

        public static void SetMissionRewardList(SystemRewardData reward, out List<MissionReward.Reward> coins, out List<MissionReward.Reward> items)
        {
            coins = new List<MissionReward.Reward>();
            items = new List<MissionReward.Reward>();
            // Each mission ID contributes only the first entry of its RandomData list. IDs missing
            // from the table are logged and skipped, so the lists can come out shorter or empty.
            foreach (var missionMasterID in reward.MissionReward)
            {
                if (!MissionReward.RandomData.ContainsKey(missionMasterID))
                {
                    CommonLogger.Error("[RewardModelHelper.SetMissionRewardList] MissionReward.RandomData not contain key [" + missionMasterID + "]");
                    continue;
                }
                var singleReward = MissionReward.RandomData[missionMasterID][0];
                coins.AddRange(singleReward.RewardCoins);
                items.AddRange(singleReward.RewardItems);
            }
        }

        public static List<SystemRewardData> GetCurrentRewardList(RewardListParam rewardListParm)
        {
            // An unknown billboard type gives an empty list, which leaves the model with no cells.
            if (!SystemRewardData.DataTable.ContainsKey(rewardListParm.BillboardType))
            {
                CommonLogger.Error("[RewardModel.GetCurrentRewardList] SystemRewardData not contain key [" + rewardListParm.BillboardType + "]");
                return new List<SystemRewardData>();
            }

            List<SystemRewardData> currentRewardList = new List<SystemRewardData>();
            var rewardListResource = SystemRewardData.DataTable[rewardListParm.BillboardType];
            foreach (var reward in rewardListResource)
            {
                if (reward.SubType == rewardListParm.RankType)
                {
                    // This loop only logs missing mission IDs and the row is still kept;
                    // SetMissionRewardList skips those IDs later.
                    foreach (var missionMasterID in reward.MissionReward)
                    {
                        if (!MissionReward.RandomData.ContainsKey(missionMasterID))
                        {
                            CommonLogger.Error("[RewardModel.GetCurrentRewardList] MissionReward not contain key [" + missionMasterID + "]");
                            continue;
                        }
                    }
                    // A SubCondition of -1 means no extra filter. Any other value keeps only rows
                    // whose SubTypeParam equals it, so a SubCondition of 2 drops a row whose
                    // SubTypeParam is 0.
                    if ((RewardConditionType)(-1) != rewardListParm.SubCondition && reward.SubTypeParam != (int)rewardListParm.SubCondition)
                    {
                        continue;
                    }

                    currentRewardList.Add(reward);
                }
            }

            return currentRewardList;
        }

        /// <summary>
        /// Formats a row's range by check type. For example, condition1 5 and condition2 10 give
        /// "5" for types 0 and 1, "5～10" for type 2 and "5％～10％" for type 3; other types give an
        /// empty string.
        /// </summary>
        public static string GetRewardRankSubContent(int checkType, float condition1, float condition2)
        {
            switch (checkType)
            {
                case 0:    // RP Rank
                    return condition1.ToString();
                case 1:    // Train Rank Personal, BossRaidRank Personal
                    return condition1.ToString();
                case 2:    // Training Rank Party
                    return condition1 + "～" + condition2;
                case 3:    // BossRaid Rank Percent
                    return (condition1) + "％～" + (condition2) + "％";
                default:
                    break;
            }
            return string.Empty;
        }

        public static string GetRewardContent(SystemRewardData reward, List<MissionReward.Reward> rewardCoinList, List<MissionReward.Reward> rewardItemList)
        {
            // Rows with their own leaderboard content skip the coin and item lists entirely.
            if (reward.HasSpecificLeaderboardContent)
            {
                return GetSpecificRewardContent(reward);
            }

            List<RewardData> rewardList = new List<RewardData>(rewardCoinList.Count + rewardItemList.Count);

            for (int i = 0; i < rewardCoinList.Count; i++)
            {
                // A coin appears only when its ID maps to a localize ID, while each item uses its
                // numeric ID as its key.
                if (UIAccumulateBaseHelper.IsContainKey(UIAccumulateBaseHelper.CheckType.NumberKeyToLocalizeID, rewardCoinList[i].ID))
                {
                    rewardList.Add(new RewardData(UIAccumulateBaseHelper.GetLocalizeID(rewardCoinList[i].ID), rewardCoinList[i].Count));
                }
            }
            for (int i = 0; i < rewardItemList.Count; i++)
            {
                rewardList.Add(new RewardData(rewardItemList[i].ID.ToString(), rewardItemList[i].Count));
            }

            return GetRewardContent(rewardList);
        }

        private static bool CheckSelfRankState(RewardCheckParam checkParam)
        {
            switch (checkParam.CheckType)
            {
                case 0:    // RP Rank
                    return checkParam.Rank == checkParam.Condition1;
                case 1:    // Train Rank Personal, BossRaidRank Personal
                    return checkParam.Rank >= checkParam.Condition1;
                case 2:    // Training Rank Party
                    // Rank比Condition1大或等於，同時比Condition2小或等於時
                    return (checkParam.Rank >= (int)checkParam.Condition1 &&
                        checkParam.Rank <= (int)checkParam.Condition2);
                // Both bounds are divided by 100 before comparing, so Condition1 10 and Condition2
                // 20 accept a Persent from 0.1 through 0.2 inclusive.
                case 3:    // BossRaid Rank Percent
                    // Perccent比Condition1大或等於，同時比Condition2小或等於時
                    return (checkParam.Persent >= checkParam.Condition1 / 100 &&
                        checkParam.Persent <= checkParam.Condition2 / 100);
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Builds "name x count" entries, each followed by a separator from GetSymbol: "、" after an
        /// even index and a line feed after an odd one, so entries come two per line. With A 1, B 2
        /// and C 3 the result is "A x 1、B x 2\nC x 3、", and a single entry gets no separator. The
        /// loop stops at the first entry whose name is empty, dropping it and all entries after it.
        /// </summary>
        private static string GetRewardContent(List<RewardData> weekRewardList)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < weekRewardList.Count; i++)
            {
                string rewardName = GetRewardName(weekRewardList[i].RewardKey);
                string symbol = weekRewardList.Count == 1 ? string.Empty : GetSymbol(i);

                if (rewardName == string.Empty)
                    break;

                builder.Append(string.Format(rewardName + _itemCount + symbol, weekRewardList[i].RewardNum));
            }
            return builder.ToString();
        }

		private static string GetSymbol(int loopIndex)
		{
            return loopIndex % 2 != 0 ? _lineFeed : _comma;
		}

		private static string GetRewardName(string rewardKey)
        {
            // Key "0" yields an empty name, which ends the loop in the private GetRewardContent.
            if (rewardKey == _zero)
            {
                return string.Empty;
            }
            // Keys listed in KeyLocalizeIDSet are localize IDs themselves; any other key is looked
            // up with an "N" prefix.
            if (UIAccumulateBaseHelper.IsContainKey(UIAccumulateBaseHelper.CheckType.KeyLocalizeIDSet, rewardKey))
            {
                return Localization.Get(rewardKey);
            }
            else
            {
                return Localization.Get("N" + rewardKey);
            }
        }

        private static string GetSpecificRewardContent(SystemRewardData reward)
        {
            PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;

            int contentIndex = 0;
            // Finds the first entry that is not "0". Index 0 or 1 selects by player class and
            // index 2 or 3 by gender; any other result, including -1 when every entry is "0",
            // leaves index 0. For example, targetIndex 1 with PlayerClass 2 reads entry 1, and
            // targetIndex 2 with PlayerGender 1 reads entry 3.
            int targetIndex = reward.LeaderboardShowContent.FindIndex(x => x.CompareTo(_zero) != 0);
            switch (targetIndex)
            {
                case 0:
                case 1:
                    contentIndex = playerInfo.PlayerClass - 1;
                    break;
                case 2:
                case 3:
                    contentIndex = playerInfo.PlayerGender + 2;
                    break;
            }

            return Localization.Get(reward.LeaderboardShowContent[contentIndex]);
        }
    }
}
