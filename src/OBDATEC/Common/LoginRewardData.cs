using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 登入獎勵資料 (login rewards by day). RewardPropsMap gives the sprite of each coin kind.
    /// </summary>
    public class LoginRewardData : BaseData<int, LoginRewardData>
    {
        public class Reward
        {
            public int ID;
            public int Count;
        }

        /// <summary>
        /// Sprite name by coin ID, from the coin rows of the table.
        /// </summary>
        public static Dictionary<int, string> RewardPropsMap = new Dictionary<int, string>();

        public List<Reward> RewardItems { get; private set; }
        public List<Reward> RewardCoins { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            RewardPropsMap.Clear();
            TxtFileParser.Parse(streamData, 1, UnitParser, 5);
        }

        protected void UnitParser(string[] data)
        {
            LoginRewardData newData = new LoginRewardData();
            // Columns: day, kind (1 coin, 2 item), ID, count, coin sprite.
            int day = int.Parse(data[0]);
            Reward reward = new Reward();
            reward.ID = int.Parse(data[2]);
            reward.Count = int.Parse(data[3]);
            if (!Data.ContainsKey(day))
            {
                newData.RewardItems = new List<Reward>();
                newData.RewardCoins = new List<Reward>();
                Data[day] = newData;
            }
            if (int.Parse(data[1]) == 1)
            {
                Data[day].RewardCoins.Add(reward);
                RewardPropsMap[reward.ID] = data[4];
            }
            else
            {
                Data[day].RewardItems.Add(reward);
            }
        }
    }
}
