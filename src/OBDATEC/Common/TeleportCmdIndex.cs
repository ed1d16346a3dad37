namespace OBDATEC.Common
{
    /// <summary>
    /// Positions from 0. RequestMenu and RequestMenu2 are separate codes for the two directions.
    /// </summary>
    public enum TeleportCmdIndex
    {
        /// <summary>
        /// client to server
        /// </summary>
        RequestMenu,
        /// <summary>
        /// server to client
        /// </summary>
        RequestMenu2,

        RequestTeleport,
    }
}
