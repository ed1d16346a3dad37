using System.IO;
using OBDATEC.Common;

namespace OBDATEC
{
    /// <summary>
    /// 武器特效資料: the effect a weapon item shows, keyed by item ID ("0" is none).
    /// </summary>
    public class WeaponEffectData : BaseData<int, WeaponEffectData>
    {
        public string EffectName { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 2);
        }

        protected void UnitParser(string[] data)
        {
            WeaponEffectData newData = new WeaponEffectData();
            newData.EffectName = data[1];
            Data[int.Parse(data[0])] = newData;
        }
    }
}
