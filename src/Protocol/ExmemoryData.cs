using System;
using System.Collections.Generic;
using OBDATEC.Protocol;

namespace Protocol
{
    /// <summary>
    /// The player's exmemory levels as the server sends them (ExmemoryLevelUpdate): a list of
    /// numbers, the overall level first, then each piece's level.
    /// </summary>
    public class ExmemoryData
    {
        public List<int> MemberList = new List<int>();

        public static ExmemoryData Decode(string levelList)
        {
            ExmemoryData data = new ExmemoryData();
            foreach (object level in NormalListCodec.Decode(levelList))
            {
                data.MemberList.Add(Convert.ToInt32(level));
            }
            return data;
        }
    }
}
