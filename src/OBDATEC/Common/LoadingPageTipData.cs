/*
 * Builds the loading page tips table, which groups tip rows by their group column. Each row
 * becomes one LoadingTip, and rows that share a group gather into one entry.
 */
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 讀取頁提示資料: the tips of each tip group; columns follow LoadingTipDataIndex.
    /// </summary>
    public class LoadingPageTipData : BaseData<int, LoadingPageTipData>
    {
        public List<LoadingTip> Tips { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // The header row is skipped, and the expected column count comes from
            // LoadingTipDataIndex.
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)LoadingTipDataIndex.DataLength);
        }

        /// <summary>
        /// The first row of a group creates that group's entry, and later rows append to it in file
        /// order. For example, rows with groups 2, 2 and 5 give Data[2] two tips and Data[5] one.
        /// </summary>
        protected void UnitParser(string[] data)
        {
            LoadingPageTipData newData = new LoadingPageTipData();
            int group = int.Parse(data[(int)LoadingTipDataIndex.Group]);
            LoadingTip tip = new LoadingTip();
            tip.TextureID = int.Parse(data[(int)LoadingTipDataIndex.TextureID]);
            tip.ShiftX = float.Parse(data[(int)LoadingTipDataIndex.ShiftX]);
            tip.ShiftY = float.Parse(data[(int)LoadingTipDataIndex.ShiftY]);
            // Any nonzero mirror value means the texture is mirrored.
            tip.TextureMirroring = int.Parse(data[(int)LoadingTipDataIndex.Mirror]) != 0;
            tip.Title = data[(int)LoadingTipDataIndex.Title];
            tip.TipContent = data[(int)LoadingTipDataIndex.Content];
            if (!Data.ContainsKey(group))
            {
                newData.Tips = new List<LoadingTip>();
                Data[group] = newData;
            }
            Data[group].Tips.Add(tip);
        }
    }
}
