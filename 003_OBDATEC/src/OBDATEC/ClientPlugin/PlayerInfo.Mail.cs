using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The mail calls of PlayerInfo: the player's own mail or the account's, by UIMailCenter.MailType.
    /// </summary>
    public partial class PlayerInfo
    {
        public void SendRPCGetMailList(UIMailCenter.MailType mailType, int startIndex, int endIndex)
        {
            PlayerInfoRPC_MiscCmd subCode = mailType == UIMailCenter.MailType.Account
                ? PlayerInfoRPC_MiscCmd.AccountMailListRequire : PlayerInfoRPC_MiscCmd.MailListRequire;
            SendRPCMiscCmd(subCode, startIndex, endIndex);
        }

        public void SendRPCGetMailItem(UIMailCenter.MailType mailType, long[] mailGuids)
        {
            PlayerInfoRPC_MiscCmd subCode = mailType == UIMailCenter.MailType.Account
                ? PlayerInfoRPC_MiscCmd.AccountMailItemTake : PlayerInfoRPC_MiscCmd.MailItemTake;
            SendRPCMiscCmd(subCode, mailGuids, string.Empty);
        }
    }
}
