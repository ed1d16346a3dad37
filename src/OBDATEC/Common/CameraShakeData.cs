/*
 * Reads the camera shake table into Data, keyed by the CameraShakeID column. FileParser gives
 * TxtFileParser the column count from CameraShakeDataType and UnitParser as the per-row callback,
 * which converts each named column and stores a new row.
 */
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 鏡頭震動資料; columns follow CameraShakeDataType.
    /// </summary>
    public class CameraShakeData : BaseData<int, CameraShakeData>
    {
        public float ShakeDecay { get; private set; }
        public float ShakeIntensity { get; private set; }
        public float ShakeRotaX { get; private set; }
        public float ShakeRotaY { get; private set; }
        public float ShakeRotaZ { get; private set; }
        public int ShakePriority { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)CameraShakeDataType.CameraShakeDataCount);
        }

        protected void UnitParser(string[] data)
        {
            CameraShakeData newData = new CameraShakeData();
            // Each column is parsed with int.Parse or float.Parse, which throw on empty or
            // non-numeric text.
            newData.ShakeDecay = float.Parse(data[(int)CameraShakeDataType.ShakeDecay]);
            newData.ShakeIntensity = float.Parse(data[(int)CameraShakeDataType.ShakeIntensity]);
            newData.ShakeRotaX = float.Parse(data[(int)CameraShakeDataType.ShakeRotaX]);
            newData.ShakeRotaY = float.Parse(data[(int)CameraShakeDataType.ShakeRotaY]);
            newData.ShakeRotaZ = float.Parse(data[(int)CameraShakeDataType.ShakeRotaZ]);
            newData.ShakePriority = int.Parse(data[(int)CameraShakeDataType.ShakePriority]);
            // The ID is used only as the key and isn't kept on the row. A repeated ID replaces the
            // earlier row.
            Data[int.Parse(data[(int)CameraShakeDataType.CameraShakeID])] = newData;
        }
    }
}
