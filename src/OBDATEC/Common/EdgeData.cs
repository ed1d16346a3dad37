namespace OBDATEC.Common
{
    /// <summary>
    /// One edge from an awake vertex to the next (AwakeData.EdgeDataList). NextVertexID 0 means no
    /// edge. Inner-tree edges carry their own position; outer-tree edges are stretched by EdgeTime.
    /// </summary>
    public class EdgeData
    {
        public int EdgeType;
        public float EdgeTime = 1f;
        public float EdgeRotation;
        public int NextVertexID;
        public float PosX;
        public float PosY;
        public int IsOpenFillInverse;
    }
}
