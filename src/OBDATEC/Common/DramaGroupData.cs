/*
 * Groups drama rows by group ID. Each row becomes a DramaData step, and rows with the same group
 * append to one DramaGroupData's Dramas list in file order. Only the first row of a group stores
 * its DramaGroupData, and later rows build one that is discarded.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 劇情資料: each drama group is its dramas in file order; columns follow DramaDataParams
    /// (group, drama, actor, action, two action parameters, during).
    /// </summary>
    public class DramaGroupData : BaseData<int, DramaGroupData>
    {
        public List<DramaData> Dramas { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)DramaDataParams.During + 1);
        }

        protected void UnitParser(string[] data)
        {
            DramaGroupData newData = new DramaGroupData();
            int group = int.Parse(data[(int)DramaDataParams.GroupID]);
            DramaData drama = new DramaData();
            drama.DramaID = int.Parse(data[(int)DramaDataParams.DramaID]);
            drama.ActorID = int.Parse(data[(int)DramaDataParams.Actor]);
            drama.Action = (DramaActionType)int.Parse(data[(int)DramaDataParams.Action]);
            // Params always holds exactly the two parameter columns, even when they are empty.
            drama.Params = new string[] { data[(int)DramaDataParams.Param1], data[(int)DramaDataParams.Param2] };
            // The invariant culture makes a value such as "1.5" parse the same under any system
            // locale.
            drama.During = float.Parse(data[(int)DramaDataParams.During], System.Globalization.CultureInfo.InvariantCulture);
            if (!Data.ContainsKey(group))
            {
                newData.Dramas = new List<DramaData>();
                Data[group] = newData;
            }
            // This appends to the stored group, not to newData, so later rows of a group reach the
            // first row's list.
            Data[group].Dramas.Add(drama);
        }
    }
}
