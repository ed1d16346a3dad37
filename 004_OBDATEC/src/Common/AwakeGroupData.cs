using System;
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 覺醒資料 by career; columns follow AwakeDataType. The vertex and edge members the awake UI reads are not written yet, so each career keeps only its key.
    /// </summary>
    public class AwakeGroupData : BaseData<int, AwakeGroupData>
    {
        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)AwakeDataType.Count);
        }

        protected void UnitParser(string[] data)
        {
            AwakeGroupData newData = new AwakeGroupData();
            Data[int.Parse(data[(int)AwakeDataType.CareerGroupKey])] = newData;
        }
    }
}
