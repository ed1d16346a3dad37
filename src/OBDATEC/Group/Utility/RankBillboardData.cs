namespace OBDATEC.Group.Utility
{
    /// <summary>
    /// A billboard row's movement since the last ranking, as the rank cells show it.
    /// </summary>
    public class RankBillboardData
    {
        public enum Status
        {
            Unchange,
            Upward,
            Downward
        }
    }
}
