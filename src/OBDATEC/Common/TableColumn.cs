using System;
using System.Collections.Generic;

namespace OBDATEC.Common
{
    /// <summary>
    /// Reads a table cell that lists IDs split by ';'.
    /// </summary>
    public static class TableColumn
    {
        /// <summary>
        /// "0" or an empty cell gives an empty list, so a row can say it has none.
        /// </summary>
        public static List<int> ParseIDList(string cell)
        {
            List<int> list = new List<int>();
            foreach (string id in cell.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (id != "0")
                {
                    list.Add(int.Parse(id));
                }
            }
            return list;
        }
    }
}
