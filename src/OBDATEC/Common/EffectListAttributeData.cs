using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 特效清單資料 (effect list): the effect names EffectManager may start. Nothing reads a column past
    /// the name.
    /// </summary>
    public class EffectListAttributeData : BaseData<string, EffectListAttributeData>
    {

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 1);
        }

        protected void UnitParser(string[] data)
        {
            EffectListAttributeData newData = new EffectListAttributeData();
            Data[data[0]] = newData;
        }
    }
}
