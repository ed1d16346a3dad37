using System.Collections.Generic;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// The skill range the server shows (ActorInfoRPC.SkillRange): the skill and the delay before
    /// it lands, sent as a NormalDictCodec string.
    /// </summary>
    public class SkillRangeInfo
    {
        public int SkillID;
        public float DelayTime;

        public static SkillRangeInfo DecodeForClinet(string data)
        {
            Dictionary<string, object> dict = NormalDictCodec.Decode(data);
            SkillRangeInfo info = new SkillRangeInfo();
            info.SkillID = System.Convert.ToInt32(dict["SkillID"]);
            info.DelayTime = System.Convert.ToSingle(dict["DelayTime"]);
            return info;
        }
    }
}
