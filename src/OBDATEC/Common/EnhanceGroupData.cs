using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 強化群組資料: the attribute gain per enhance level; columns follow EnhanceGroupDataParam,
    /// attributes named by EquipDataParam from HP_MAX on.
    /// </summary>
    public class EnhanceGroupData : BaseData<int, EnhanceGroupData>
    {
        /// <summary>
        /// Gain by attribute name.
        /// </summary>
        public Dictionary<string, int> enhanceAttrData { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)EnhanceGroupDataParam.AttrStart + (int)EquipDataParam.ELEMENT_DAMAGE - (int)EquipDataParam.HP_MAX + 1);
        }

        protected void UnitParser(string[] data)
        {
            EnhanceGroupData newData = new EnhanceGroupData();
            newData.enhanceAttrData = new Dictionary<string, int>();
            for (EquipDataParam attr = EquipDataParam.HP_MAX; attr <= EquipDataParam.ELEMENT_DAMAGE; attr++)
            {
                newData.enhanceAttrData[attr.ToString()] = int.Parse(data[(int)EnhanceGroupDataParam.AttrStart + attr - EquipDataParam.HP_MAX]);
            }
            Data[int.Parse(data[(int)EnhanceGroupDataParam.ID])] = newData;
        }
    }
}
