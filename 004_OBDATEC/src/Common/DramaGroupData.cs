using System;
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 劇情資料: each drama group is its dramas in file order (actor, action, action parameters split
    /// by ';').
    /// </summary>
    public class DramaGroupData : BaseData<int, DramaGroupData>
    {
        public List<DramaData> Dramas { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 4);
        }

        protected void UnitParser(string[] data)
        {
            DramaGroupData newData = new DramaGroupData();
            int group = int.Parse(data[0]);
            DramaData drama = new DramaData();
            drama.ActorID = int.Parse(data[1]);
            drama.Action = (DramaActionType)int.Parse(data[2]);
            drama.Params = data[3].Split(';');
            if (!Data.ContainsKey(group))
            {
                newData.Dramas = new List<DramaData>();
                Data[group] = newData;
            }
            Data[group].Dramas.Add(drama);
        }
    }
}
