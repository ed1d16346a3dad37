using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// One entry of a weighted list: a value and its weight.
    /// </summary>
    public class WeightedData
    {
        public object Content;
        public int Weight;
    }

    public class WeightedDataList
    {
        public List<WeightedData> DataList { get; private set; }

        public WeightedDataList(List<WeightedData> dataList)
        {
            DataList = dataList;
        }
    }
}
