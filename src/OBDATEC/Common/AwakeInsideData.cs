using System.Collections.Generic;

namespace OBDATEC.Common
{
    /// <summary>
    /// An inner-tree awake vertex: what opening it upgrades (UpgradeProperty) and its parameters,
    /// e.g. a skill ID in UpgradeParam1.
    /// </summary>
    public class AwakeInsideData : AwakeData
    {
        public int UpgradeProperty;
        public string UpgradeParam1;
        public int UpgradeParam2;
        /// <summary>
        /// The materials opening it spends (the table's ConsumptionType/Value pairs, kind 0 none).
        /// </summary>
        public List<AwakeInsideConsumeData> ConsumeList = new List<AwakeInsideConsumeData>();
    }
}
