/*
 * Loads material settings into Data, keyed by the ShaderID column. Each row gives a shader name
 * and three slots each of texture, colour, int, float and four-part vector properties, and every
 * slot is a property name with its value. Column positions come only from ShaderDataType, so
 * adding or moving a column means changing that enum rather than the indices here. Texture and
 * colour values stay as text, while int, float and vector values are parsed during loading.
 */
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 材質球資料: shader name and up to three texture, colour, int, float and vector properties;
    /// columns follow ShaderDataType. A name of "0" marks an unused slot.
    /// </summary>
    public class ShaderData : BaseData<int, ShaderData>
    {
        public string ShaderName { get; private set; }
        /// <summary>
        /// Slot N pairs TextureNameN with TextureValueN. The three slots are read the same way and
        /// none of them depends on another.
        /// </summary>
        public string TextureName1 { get; private set; }
        public string TextureValue1 { get; private set; }
        public string TextureName2 { get; private set; }
        public string TextureValue2 { get; private set; }
        public string TextureName3 { get; private set; }
        public string TextureValue3 { get; private set; }
        /// <summary>
        /// Colour values are kept as the raw column text; no colour parsing happens while loading.
        /// </summary>
        public string ColorName1 { get; private set; }
        public string ColorValue1 { get; private set; }
        public string ColorName2 { get; private set; }
        public string ColorValue2 { get; private set; }
        public string ColorName3 { get; private set; }
        public string ColorValue3 { get; private set; }
        /// <summary>
        /// Int slot values go through int.Parse. A slot whose name is "0" still needs numeric text
        /// such as "0" in its value column, or the row throws.
        /// </summary>
        public string IntName1 { get; private set; }
        public int IntValue1 { get; private set; }
        public string IntName2 { get; private set; }
        public int IntValue2 { get; private set; }
        public string IntName3 { get; private set; }
        public int IntValue3 { get; private set; }
        /// <summary>
        /// Float slots use float.Parse with the current culture, so a value written as "0.5" is
        /// read using the running machine's decimal separator.
        /// </summary>
        public string FloatName1 { get; private set; }
        public float FloatValue1 { get; private set; }
        public string FloatName2 { get; private set; }
        public float FloatValue2 { get; private set; }
        public string FloatName3 { get; private set; }
        public float FloatValue3 { get; private set; }
        /// <summary>
        /// Each vector slot takes four separate float columns (X, Y, Z, W), so a value such as (1,
        /// 0.5, 0, 1) fills four cells after the vector's name.
        /// </summary>
        public string VectorName1 { get; private set; }
        public float VectorValueX1 { get; private set; }
        public float VectorValueY1 { get; private set; }
        public float VectorValueZ1 { get; private set; }
        public float VectorValueW1 { get; private set; }
        public string VectorName2 { get; private set; }
        public float VectorValueX2 { get; private set; }
        public float VectorValueY2 { get; private set; }
        public float VectorValueZ2 { get; private set; }
        public float VectorValueW2 { get; private set; }
        public string VectorName3 { get; private set; }
        public float VectorValueX3 { get; private set; }
        public float VectorValueY3 { get; private set; }
        public float VectorValueZ3 { get; private set; }
        public float VectorValueW3 { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // ShaderDataCount, the enum's count member, is the column count given to the parser.
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)ShaderDataType.ShaderDataCount);
        }

        protected void UnitParser(string[] data)
        {
            ShaderData newData = new ShaderData();
            newData.ShaderName = data[(int)ShaderDataType.ShaderName];
            newData.TextureName1 = data[(int)ShaderDataType.TextureName1];
            newData.TextureValue1 = data[(int)ShaderDataType.TextureValue1];
            newData.TextureName2 = data[(int)ShaderDataType.TextureName2];
            newData.TextureValue2 = data[(int)ShaderDataType.TextureValue2];
            newData.TextureName3 = data[(int)ShaderDataType.TextureName3];
            newData.TextureValue3 = data[(int)ShaderDataType.TextureValue3];
            newData.ColorName1 = data[(int)ShaderDataType.ColorName1];
            newData.ColorValue1 = data[(int)ShaderDataType.ColorValue1];
            newData.ColorName2 = data[(int)ShaderDataType.ColorName2];
            newData.ColorValue2 = data[(int)ShaderDataType.ColorValue2];
            newData.ColorName3 = data[(int)ShaderDataType.ColorName3];
            newData.ColorValue3 = data[(int)ShaderDataType.ColorValue3];
            newData.IntName1 = data[(int)ShaderDataType.IntName1];
            // A FormatException from this or any later parse in the method stops the row before it
            // is stored in Data.
            newData.IntValue1 = int.Parse(data[(int)ShaderDataType.IntValue1]);
            newData.IntName2 = data[(int)ShaderDataType.IntName2];
            newData.IntValue2 = int.Parse(data[(int)ShaderDataType.IntValue2]);
            newData.IntName3 = data[(int)ShaderDataType.IntName3];
            newData.IntValue3 = int.Parse(data[(int)ShaderDataType.IntValue3]);
            newData.FloatName1 = data[(int)ShaderDataType.FloatName1];
            newData.FloatValue1 = float.Parse(data[(int)ShaderDataType.FloatValue1]);
            newData.FloatName2 = data[(int)ShaderDataType.FloatName2];
            newData.FloatValue2 = float.Parse(data[(int)ShaderDataType.FloatValue2]);
            newData.FloatName3 = data[(int)ShaderDataType.FloatName3];
            newData.FloatValue3 = float.Parse(data[(int)ShaderDataType.FloatValue3]);
            newData.VectorName1 = data[(int)ShaderDataType.VectorName1];
            newData.VectorValueX1 = float.Parse(data[(int)ShaderDataType.VectorValueX1]);
            newData.VectorValueY1 = float.Parse(data[(int)ShaderDataType.VectorValueY1]);
            newData.VectorValueZ1 = float.Parse(data[(int)ShaderDataType.VectorValueZ1]);
            newData.VectorValueW1 = float.Parse(data[(int)ShaderDataType.VectorValueW1]);
            newData.VectorName2 = data[(int)ShaderDataType.VectorName2];
            newData.VectorValueX2 = float.Parse(data[(int)ShaderDataType.VectorValueX2]);
            newData.VectorValueY2 = float.Parse(data[(int)ShaderDataType.VectorValueY2]);
            newData.VectorValueZ2 = float.Parse(data[(int)ShaderDataType.VectorValueZ2]);
            newData.VectorValueW2 = float.Parse(data[(int)ShaderDataType.VectorValueW2]);
            newData.VectorName3 = data[(int)ShaderDataType.VectorName3];
            newData.VectorValueX3 = float.Parse(data[(int)ShaderDataType.VectorValueX3]);
            newData.VectorValueY3 = float.Parse(data[(int)ShaderDataType.VectorValueY3]);
            newData.VectorValueZ3 = float.Parse(data[(int)ShaderDataType.VectorValueZ3]);
            newData.VectorValueW3 = float.Parse(data[(int)ShaderDataType.VectorValueW3]);
            // ShaderID keys the row but is not stored on it, and a repeated ID replaces the
            // earlier row. The key is parsed last, so a bad ID fails only after every other column
            // has been read.
            Data[int.Parse(data[(int)ShaderDataType.ShaderID])] = newData;
        }
    }
}
