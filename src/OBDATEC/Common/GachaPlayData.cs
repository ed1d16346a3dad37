/*
 * Builds, for each gacha machine ID, a map from star rank to the animation sets listed for it, one
 * set per row in file order. Rows of the same machine share the first row's GachaPlayData, and
 * later rows only add sets to it.
 */
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 扭蛋演出資料; columns follow GachaPlayDataType. Each row is one animation set of a machine for a
    /// star rank.
    /// </summary>
    public class GachaPlayData : BaseData<int, GachaPlayData>
    {
        /// <summary>
        /// Animation sets by star rank, in file order.
        /// </summary>
        public Dictionary<int, List<GachaAnimationSet>> PlayListDictionary { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)GachaPlayDataType.GachaPlayDataCount);
        }

        protected void UnitParser(string[] data)
        {
            GachaPlayData newData = new GachaPlayData();
            int machine = int.Parse(data[(int)GachaPlayDataType.GachaMachineID]);
            int rank = int.Parse(data[(int)GachaPlayDataType.StarRank]);
            GachaAnimationSet set = new GachaAnimationSet();
            set.HappenProbability = int.Parse(data[(int)GachaPlayDataType.HappenProbability]);
            // State columns come in name/time pairs from AnimationState00 to the end of the row,
            // so the count is half that span. For example, a span of 18 columns gives 9 states.
            int states = ((int)GachaPlayDataType.GachaPlayDataCount - (int)GachaPlayDataType.AnimationState00) / 2;
            set.GachaAnimationName = new string[states];
            set.GachaAnimationTime = new float[states];
            for (int i = 0; i < states; i++)
            {
                set.GachaAnimationName[i] = data[(int)GachaPlayDataType.AnimationState00 + 2 * i];
                // The invariant culture keeps a value such as "0.5" parsing the same under any
                // locale.
                set.GachaAnimationTime[i] = float.Parse(data[(int)GachaPlayDataType.AnimationState00Time + 2 * i], System.Globalization.CultureInfo.InvariantCulture);
            }
            if (!Data.ContainsKey(machine))
            {
                newData.PlayListDictionary = new Dictionary<int, List<GachaAnimationSet>>();
                Data[machine] = newData;
            }
            Dictionary<int, List<GachaAnimationSet>> byRank = Data[machine].PlayListDictionary;
            // Rows for the same machine and rank stack up, so a rank can hold several sets, each
            // with its own HappenProbability.
            if (!byRank.ContainsKey(rank))
            {
                byRank[rank] = new List<GachaAnimationSet>();
            }
            byRank[rank].Add(set);
        }
    }
}
