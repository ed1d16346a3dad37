/*
 * Loads leaderboard reward rows into Data, keyed by column 0, and into the static DataTable
 * grouped by the system type in column 1. FileParser clears DataTable and parses with one header
 * line. Rows with fewer than 11 cells are logged and skipped. UnitParser reads fixed positions 0
 * to 10. The system type is not stored on the record; it only chooses the DataTable list the row
 * joins.
 */
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 系統獎勵資料: rank and score rewards of the leaderboards. DataTable lists the rows of each board
    /// in file order.
    /// </summary>
    public class SystemRewardData : BaseData<int, SystemRewardData>
    {
        public enum SystemRewardSystemType
        {
            RP = 1,
            Ranking = 2,
            Training = 3,
            Raid = 4,
            Boss = 5,
            AttackTraining = 6,
            RewardRPWeekList = 7,
            Billboard = 8,
            BossBilboard = 9,
            AttackBilboard = 10,
        }

        public enum RewardSubType
        {
            Week = 1,
            RankReward = 2,
            AccRankReward = 3,
            CurrentRPWeekRank = 4,
            RecommendData = 5,
            RaidPoint = 6,
        }

        /// <summary>
        /// Each list keeps file order; a system type that no row uses has no key at all, so a plain
        /// indexer lookup for it throws.
        /// </summary>
        public static Dictionary<SystemRewardSystemType, List<SystemRewardData>> DataTable = new Dictionary<SystemRewardSystemType, List<SystemRewardData>>();

        public RewardSubType SubType { get; private set; }
        public int SubTypeParam { get; private set; }
        public float RangeStartValue { get; private set; }
        public float RangeEndValue { get; private set; }
        /// <summary>
        /// Mission reward IDs (MissionReward.RandomData keys) this reward gives.
        /// </summary>
        public List<int> MissionReward { get; private set; }
        public string RewardTitle { get; private set; }
        public string RewardIconAtlas { get; private set; }
        public string RewardIcon { get; private set; }
        /// <summary>
        /// Localize keys shown on the leaderboard; "0" marks an unused slot.
        /// </summary>
        public List<string> LeaderboardShowContent { get; private set; }

        public bool HasSpecificLeaderboardContent
        {
            // An empty cell splits to one empty string, which is not "0", so it counts as content.
            // For example, "0;0" gives false, while "0;Key" and "" give true.
            get { return LeaderboardShowContent.Exists(x => x != "0"); }
        }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // Without this clear, a reload would add each row to its board's list a second time.
            DataTable.Clear();
            TxtFileParser.Parse(streamData, 1, UnitParser, 11);
        }

        protected void UnitParser(string[] data)
        {
            SystemRewardData newData = new SystemRewardData();
            // The cast does no range check, so an undefined number still becomes its own DataTable
            // key.
            SystemRewardSystemType type = (SystemRewardSystemType)int.Parse(data[1]);
            newData.SubType = (RewardSubType)int.Parse(data[2]);
            newData.SubTypeParam = int.Parse(data[3]);
            newData.RangeStartValue = float.Parse(data[4]);
            newData.RangeEndValue = float.Parse(data[5]);
            // "0" or an empty cell gives an empty list, so a reward row can give no mission
            // reward.
            newData.MissionReward = TableColumn.ParseIDList(data[6]);
            newData.RewardTitle = data[7];
            newData.RewardIconAtlas = data[8];
            newData.RewardIcon = data[9];
            // Unlike ParseIDList, this split keeps empty entries and "0" slots, so slot positions
            // stay as in the cell.
            newData.LeaderboardShowContent = new List<string>(data[10].Split(';'));
            // A duplicate ID replaces the earlier record in Data, but both rows stay in DataTable.
            Data[int.Parse(data[0])] = newData;
            if (!DataTable.ContainsKey(type))
            {
                DataTable[type] = new List<SystemRewardData>();
            }
            DataTable[type].Add(newData);
        }
    }
}
