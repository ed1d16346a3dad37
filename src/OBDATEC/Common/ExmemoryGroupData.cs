using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 外部記憶資料 by class: each memory level with its abilities and additional abilities.
    /// </summary>
    public class ExmemoryGroupData : BaseData<int, ExmemoryGroupData>
    {
        public class AbilityData
        {
            public int ConsumeMaterial;
            /// <summary>
            /// The ability the piece raises (ExmemoryAbilityType) and by how much.
            /// </summary>
            public int Type;
            public int IncreaseAbility;
        }

        public class AdditionalAbility
        {
            public int Type;
            public int IncreaseAbility;
        }

        public class ExmemoryData
        {
            public List<AbilityData> AbilityList = new List<AbilityData>();
            public List<AdditionalAbility> AdditionalAbilityList = new List<AdditionalAbility>();
        }

        /// <summary>
        /// Memory levels in file order; MemoryList[level - 1] is that level.
        /// </summary>
        public List<ExmemoryData> MemoryList { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 7);
        }

        protected void UnitParser(string[] data)
        {
            ExmemoryGroupData newData = new ExmemoryGroupData();
            // Columns: class, level, consume material, additional type, additional increase, the
            // piece's ability type and increase; rows of one level come together, one a piece.
            int cls = int.Parse(data[0]);
            int level = int.Parse(data[1]);
            if (!Data.ContainsKey(cls))
            {
                newData.MemoryList = new List<ExmemoryData>();
                Data[cls] = newData;
            }
            List<ExmemoryData> memories = Data[cls].MemoryList;
            while (memories.Count < level)
            {
                memories.Add(new ExmemoryData());
            }
            memories[level - 1].AbilityList.Add(new AbilityData { ConsumeMaterial = int.Parse(data[2]), Type = int.Parse(data[5]), IncreaseAbility = int.Parse(data[6]) });
            if (int.Parse(data[3]) != 0)
            {
                memories[level - 1].AdditionalAbilityList.Add(new AdditionalAbility { Type = int.Parse(data[3]), IncreaseAbility = int.Parse(data[4]) });
            }
        }
    }
}
