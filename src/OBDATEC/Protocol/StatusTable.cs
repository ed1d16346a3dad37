using System.Collections.Generic;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// Whether each mall good is on sale (the server's ShopMallStatus answer), keyed by mall ID.
    /// A table the server has not filled is not enabled: KakinMediator then opens every good.
    /// </summary>
    public class StatusTable : Dictionary<int, StatusTable.Status>
    {
        public class Status
        {
            public bool IsOpen;
        }

        public bool IsEnabled;
    }

    /// <summary>
    /// Reads the server's ShopMallStatus text: a NormalDictCodec dictionary of mall ID to "1" (on
    /// sale) or "0". An empty text gives a table that is not enabled.
    /// </summary>
    public static class DataStatus
    {
        public static StatusTable Decode(string data)
        {
            StatusTable table = new StatusTable();
            if (string.IsNullOrEmpty(data))
            {
                return table;
            }
            foreach (KeyValuePair<string, object> item in NormalDictCodec.Decode(data))
            {
                StatusTable.Status status = new StatusTable.Status();
                status.IsOpen = item.Value != null && item.Value.ToString() == "1";
                table[int.Parse(item.Key)] = status;
            }
            table.IsEnabled = true;
            return table;
        }
    }
}
