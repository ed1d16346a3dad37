using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The mail calls of PlayerInfo: the player's own mail or the account's, by UIMailCenter.MailType.
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// The mails waiting in each box, as the server last counted them (MailCount,
        /// AccountMailCount) less those taken since.
        /// </summary>
        public int MailPersonalCount { get; private set; }
        public int MailAccountCount { get; private set; }

        partial void SetMailHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.MailCount, (args, data) => MailPersonalCount = args != null && args.Length > 0 ? (int)args[0] : 0);
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.AccountMailCount, (args, data) => MailAccountCount = args != null && args.Length > 0 ? (int)args[0] : 0);
        }

        /// <summary>
        /// Takes the mails just taken off the box's count (not below 0).
        /// </summary>
        public void SetMailCountByMailType(UIMailCenter.MailType mailType, int takenCount)
        {
            if (mailType == UIMailCenter.MailType.Account)
            {
                MailAccountCount = System.Math.Max(0, MailAccountCount - takenCount);
            }
            else
            {
                MailPersonalCount = System.Math.Max(0, MailPersonalCount - takenCount);
            }
        }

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
