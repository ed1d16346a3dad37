using System;
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 覺醒升級資料 by career; columns follow AwakeUpgradeType. The vertex and upgrade members the awake UI reads are not written yet, so each career keeps only its key.
    /// </summary>
    public class AwakeUpgradeData : BaseData<int, AwakeUpgradeData>
    {
        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)AwakeUpgradeType.Count);
        }

        protected void UnitParser(string[] data)
        {
            AwakeUpgradeData newData = new AwakeUpgradeData();
            Data[int.Parse(data[(int)AwakeUpgradeType.CareerGroup])] = newData;
        }
    }
}
