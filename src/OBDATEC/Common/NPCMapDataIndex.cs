namespace OBDATEC.Common
{
    /// <summary>
    /// Column positions from 0. Count is 3, the number of columns, and must stay last.
    /// </summary>
    public enum NPCMapDataIndex
    {
        NPCID, //int(11) NOT NULL DEFAULT '0' COMMENT '编号',
        IconID,
        MapID,
        Count,
    }
}
