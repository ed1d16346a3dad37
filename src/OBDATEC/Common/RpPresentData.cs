using System.Collections.Generic;

namespace OBDATEC.Common
{
    /// <summary>
    /// One RP stage reward of a career (RpPresentGroupData.CareerGroupDict): the RP it needs, its
    /// icon and its name key.
    /// </summary>
    public class RpPresentData
    {
        public int RpStageParams;
        public string RpStageIcon;
        public string RpStageName;
        /// <summary>
        /// The stage's rewards: the reward columns in pairs of key and number (key "0": none).
        /// </summary>
        public List<OBDATEC.RewardData> RewardList = new List<OBDATEC.RewardData>();
    }
}
