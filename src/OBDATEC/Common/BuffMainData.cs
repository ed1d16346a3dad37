using System;
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// Buff主資料; columns follow BuffMainDataParam. BuffData keeps the raw row, read by column index;
    /// the SpecialFunCount blocks after SpecialFunIndex are the buff's special functions.
    /// </summary>
    public class BuffMainData : BaseData<int, BuffMainData>
    {
        public int ID { get; private set; }
        /// <summary>
        /// The row's columns as text, indexed by BuffMainDataParam.
        /// </summary>
        public string[] BuffData { get; private set; }
        /// <summary>
        /// Special functions by the condition that runs them; every condition has a list, maybe
        /// empty.
        /// </summary>
        public Dictionary<BSFConditionType, List<BuffSpecialFunctionData>> BuffSpecialFunctions { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)BuffMainDataParam.SpecialFunIndex);
        }

        protected void UnitParser(string[] data)
        {
            BuffMainData newData = new BuffMainData();
            newData.ID = int.Parse(data[(int)BuffMainDataParam.ID]);
            newData.BuffData = data;
            newData.BuffSpecialFunctions = new Dictionary<BSFConditionType, List<BuffSpecialFunctionData>>();
            foreach (BSFConditionType type in Enum.GetValues(typeof(BSFConditionType)))
            {
                newData.BuffSpecialFunctions[type] = new List<BuffSpecialFunctionData>();
            }
            int width = (int)BuffMainDataParam.ExcuteParamCount;
            for (int i = (int)BuffMainDataParam.SpecialFunIndex; i + width <= data.Length; i += width)
            {
                int condition = int.Parse(data[i + (int)BuffMainDataParam.ExcuteCondition]);
                if (condition == 0)
                {
                    break;
                }
                BuffSpecialFunctionData bsf = new BuffSpecialFunctionData();
                bsf.MethodID = int.Parse(data[i + (int)BuffMainDataParam.ExcuteContext]);
                bsf.Params = new string[width - 2];
                Array.Copy(data, i + (int)BuffMainDataParam.ExcuteParam1, bsf.Params, 0, width - 2);
                newData.BuffSpecialFunctions[(BSFConditionType)condition].Add(bsf);
            }
            Data[newData.ID] = newData;
        }
    }
}
