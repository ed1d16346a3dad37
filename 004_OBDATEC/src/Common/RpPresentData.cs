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
    }
}
