/*
 * Gathers RP stage rewards into one RpPresentGroupData per group ID, each holding a CareerGroup
 * per career. Every row adds one stage, which is appended to the list for its group and career;
 * the group and the career entry are created the first time they appear. Column 0 is the group ID,
 * so RpPresentType index i reads data[1 + i].
 */
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// RP獎勵資料: the stage rewards of each career, keyed by group. Columns: group ID, then
    /// RpPresentType's columns.
    /// </summary>
    public class RpPresentGroupData : BaseData<int, RpPresentGroupData>
    {
        public class CareerGroup
        {
            public List<RpPresentData> RpCareerList = new List<RpPresentData>();
        }

        /// <summary>
        /// Stages by career (RpCareerType), in file order.
        /// </summary>
        public Dictionary<byte, CareerGroup> CareerGroupDict { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // One column for the group ID plus RpPresentType indices 0 through RewardEnd, since
            // the last reward pair's number can fall at RewardEnd.
            TxtFileParser.Parse(streamData, 1, UnitParser, 1 + (int)RpPresentType.RewardEnd + 1);
        }

        protected void UnitParser(string[] data)
        {
            RpPresentGroupData newData = new RpPresentGroupData();
            int id = int.Parse(data[0]);
            // byte.Parse throws for a career outside 0 to 255.
            byte career = byte.Parse(data[1 + (int)RpPresentType.CareerGroup]);
            RpPresentData stage = new RpPresentData();
            stage.RpStageParams = int.Parse(data[1 + (int)RpPresentType.RpStageParams]);
            stage.RpStageIcon = data[1 + (int)RpPresentType.RpStageIcon];
            stage.RpStageName = data[1 + (int)RpPresentType.RpStageName];
            for (int i = (int)RpPresentType.RewardStart; i < (int)RpPresentType.RewardEnd; i += 2)
            {
                // Reward pairs step by two, with the key at data[1 + i] and the number at data[2 +
                // i]. A key of "0" skips the pair without parsing its number.
                if (data[1 + i] != "0")
                {
                    stage.RewardList.Add(new OBDATEC.RewardData(data[1 + i], int.Parse(data[2 + i])));
                }
            }
            // newData is stored only for a group's first row. Later rows of that group add to the
            // stored instance and drop their own newData.
            if (!Data.ContainsKey(id))
            {
                newData.CareerGroupDict = new Dictionary<byte, CareerGroup>();
                Data[id] = newData;
            }
            if (!Data[id].CareerGroupDict.ContainsKey(career))
            {
                Data[id].CareerGroupDict[career] = new CareerGroup();
            }
            Data[id].CareerGroupDict[career].RpCareerList.Add(stage);
        }
    }
}
