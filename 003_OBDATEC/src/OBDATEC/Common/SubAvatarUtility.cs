namespace OBDATEC.Common
{
    /// <summary>
    /// Sub-avatar (costume set) helpers. Smallest version for the item pages: the data of one
    /// worn sub-avatar piece, found by the backpack slot it lies in.
    /// </summary>
    public class SubAvatarUtility
    {
        public class SubAvatarData
        {
            public int ItemPos;
        }
    }
}
