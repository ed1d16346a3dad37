using System.Collections.Generic;

namespace OBDATEC.Common
{
    /// <summary>
    /// One vertex of an awake tree: an outer-tree vertex (AwakeGroupData) or, as AwakeInsideData,
    /// an inner-tree one (AwakeUpgradeData).
    /// </summary>
    public class AwakeData
    {
        public enum Type
        {
            OutSide = 0,
            InSide = 1,
        }

        public Type DataType;
        public int VertexGroup;
        public int VertexID;
        public int VertexType;
        public string VertexAtlas;
        public int VertexIcon;
        public float VertexPositionX;
        public float VertexPositionY;
        public List<EdgeData> EdgeDataList = new List<EdgeData>();
        /// <summary>
        /// The vertices that lead to this one.
        /// </summary>
        public List<int> LastVertextList = new List<int>();
    }
}
