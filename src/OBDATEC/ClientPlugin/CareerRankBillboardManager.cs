namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The RP reward boards in force: RpPresentGroupID is the RpPresentGroupData group whose
    /// stage rewards the boards show (the table's group 1).
    /// </summary>
    public static class CareerRankBillboardManager
    {
        public static int RpPresentGroupID = 1;
    }
}
