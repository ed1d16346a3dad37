/*
 * Loads random reward rows. Each row is kept by its own ID in Data and also added to the list for
 * its RandomID in the static RandomData.
 */
using System.Collections.Generic;
using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Random reward rows, grouped by reward ID in RandomData. Columns: ID, RandomID, Rate,
    /// RewardIconName, CoinID, CoinCount, then ItemID/ItemCount pairs; an ID of 0 is an empty slot.
    /// </summary>
    public class MissionReward : BaseData<int, MissionReward>
    {
        public class Reward
        {
            public int ID { get; set; }
            public int Count { get; set; }
        }

        /// <summary>
        /// The rows of each random group, in file order. It is cleared at the start of every parse.
        /// </summary>
        public static Dictionary<int, List<MissionReward>> RandomData = new Dictionary<int, List<MissionReward>>();

        public int ID { get; private set; }
        public int RandomID { get; private set; }
        public int Rate { get; private set; }
        public string RewardIconName { get; private set; }
        public List<Reward> RewardCoins = new List<Reward>();
        public List<Reward> RewardItems = new List<Reward>();

        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[MissionReward.FileParser] Stream is Null");
            }

            // Clearing first means a reload does not stack rows on top of the previous load.
            RandomData.Clear();
            TxtFileParser.Parse(streamData, 1, UnitParser, 6, false);
        }

        protected void UnitParser(string[] data)
        {
            MissionReward reward = new MissionReward();
            reward.ID = int.Parse(data[0]);
            reward.RandomID = int.Parse(data[1]);
            reward.Rate = int.Parse(data[2]);
            reward.RewardIconName = data[3];
            // Reads the ID/count pairs from column 4 onward. A trailing column without a partner
            // is left out. For example, a row with 10 columns gives pairs at 4, 6 and 8.
            for (int i = 4; i + 1 < data.Length; i += 2)
            {
                int id = int.Parse(data[i]);
                if (id == 0)
                {
                    continue;
                }
                Reward r = new Reward { ID = id, Count = int.Parse(data[i + 1]) };
                // Only the first pair, columns 4 and 5, is the coin. Every later pair is an item.
                if (i == 4)
                {
                    reward.RewardCoins.Add(r);
                }
                else
                {
                    reward.RewardItems.Add(r);
                }
            }

            // A repeated ID replaces the earlier row in Data, but RandomData keeps both rows.
            Data[reward.ID] = reward;
            if (!RandomData.ContainsKey(reward.RandomID))
            {
                RandomData[reward.RandomID] = new List<MissionReward>();
            }
            RandomData[reward.RandomID].Add(reward);
        }
    }
}
