/*
 * Reads filter-page rows from a text stream into ItemFilterData records keyed by page ID.
 * FileParser hands each row to UnitParser, which builds a fresh instance per row and adds it to
 * the inherited Data collection. Bar and button columns holding 0 are dropped, so list lengths
 * differ from page to page.
 */
using System.Collections.Generic;
using System.IO;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    public class ItemFilterData : BaseData<int, ItemFilterData>
    {
        public enum AllButtonState
        {
            Close = 0,
            Open = 1
        }

        private int _pageID;
		private int _filterBarCount;
		private int _filterButtonCount;
		/// <summary>
		/// Holds the raw integer from column 21, not an AllButtonState, although the enum names 0
		/// as Close and 1 as Open.
		/// </summary>
		private int _filterAllButtonState;

        public List<int> FilterBarList = new List<int>();            // 該分頁 使用到的過濾條列 ID 列表
		public List<int> FilterButtonList = new List<int>();         // 該分頁 使用到的過濾按鈕 ID 列表
		public List<string> FilterButtonSpriteList = new List<string>(); // 該分頁 使用到的過濾按鈕 貼圖名稱列表

		public int PageID { get { return _pageID; } private set { _pageID = value; } }
		public int FilterBarCount { get { return _filterBarCount; } private set { _filterBarCount = value; } }
		public int FilterButtonCount { get { return _filterButtonCount; } private set { _filterButtonCount = value; } }
		public int FilterAllButtonState { get { return _filterAllButtonState; } private set { _filterAllButtonState = value; } }

        protected override void FileParser(Stream streamData)
        {
            if (null == streamData)
            {
                CommonLogger.Error("[ItemFilterData.FileParser] Stream is Null");
            }

            // The 22 matches the columns UnitParser reads, indexes 0 through 21.
            TxtFileParser.Parse(streamData, 1, UnitParser, 22);
        }

        protected void UnitParser(string[] data)
        {
            ItemFilterData temp = new ItemFilterData();

            temp.PageID = int.Parse(data[0]);
            temp.FilterAllButtonState = int.Parse(data[21]);
			
			// 依序檢查 8 個 Bar 的 ID 是否為 0，如果不是 0 就加入
            for (int i = 1; i <= 8; ++i)
            {
                // A non-numeric column makes int.Parse throw, so the whole row fails.
                if (0 == int.Parse(data[i]))
                    continue;

                temp.FilterBarList.Add(int.Parse(data[i]));
            }

            // 依序檢查 6 個 Button 的 ID 是否為 0，如果不是 0 就加入
            for (int i = 9; i <= 20; i += 2)
            {
                // Columns 9 to 20 form six ID and sprite pairs (9/10, 11/12, up to 19/20);
                // dropping the pair when either the ID is 0 or the sprite text is exactly "0"
                // keeps FilterButtonList and FilterButtonSpriteList the same length and
                // index-aligned.
                if (0 == int.Parse(data[i]) || "0" == data[i + 1])
                    continue;

                temp.FilterButtonList.Add(int.Parse(data[i]));
                temp.FilterButtonSpriteList.Add(data[i + 1]);
            }

            Data.Add(temp.PageID, temp);
        }
	}
}
