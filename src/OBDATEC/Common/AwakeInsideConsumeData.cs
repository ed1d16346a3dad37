using System.Collections.Generic;

namespace OBDATEC.Common
{
    /// <summary>
    /// One material an inner awake vertex spends: the kind of awake fragment (ConsumptionType of the
    /// awake table) and how many. The player's count of a kind is kept under its key; each kind has
    /// its icon.
    /// </summary>
    public class AwakeInsideConsumeData
    {
        public enum ConsumeEnum
        {
            None = 0,
            Fragment1 = 1,
            Fragment2 = 2,
            Fragment3 = 3,
        }

        public static readonly Dictionary<int, string> ConsumeTypeToConsumeKeyDict = new Dictionary<int, string>
        {
            { (int)ConsumeEnum.Fragment1, "AwakeFragment1" },
            { (int)ConsumeEnum.Fragment2, "AwakeFragment2" },
            { (int)ConsumeEnum.Fragment3, "AwakeFragment3" },
        };

        public static readonly Dictionary<int, string> ConsumeTypeToIconDict = new Dictionary<int, string>
        {
            { (int)ConsumeEnum.Fragment1, "awake_fragment_1" },
            { (int)ConsumeEnum.Fragment2, "awake_fragment_2" },
            { (int)ConsumeEnum.Fragment3, "awake_fragment_3" },
        };

        public int ConsumeType;
        public int ConsumeValue;
    }
}
