using System;
using System.Collections.Generic;
using OBDATEC.Protocol;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The skill whose range marker is shown and how long the marker waits before the hit.
    /// </summary>
    public class SkillRangeInfo
    {
        public int SkillID;
        public float DelayTime;

        /// <summary>
        /// Reads the server's text: a JSON object with SkillID and DelayTime.
        /// </summary>
        public static SkillRangeInfo DecodeForClinet(string data)
        {
            Dictionary<string, object> dict = NormalDictCodec.Decode(data);
            return new SkillRangeInfo
            {
                SkillID = Convert.ToInt32(dict["SkillID"]),
                DelayTime = Convert.ToSingle(dict["DelayTime"]),
            };
        }
    }
}
