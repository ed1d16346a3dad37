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

        /// <summary>
        /// The counts (the top bar's badge is told), the box's list (ListOfDictCodec text) and the
        /// guids of the mails taken go to MainUIMediator, where the mail page listens.
        /// </summary>
        partial void SetMailHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.MailCount, (args, data) =>
            {
                MailPersonalCount = args != null && args.Length > 0 ? (int)args[0] : 0;
                MainUIMediator.Instance.OnMailUpdated();
            });
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.AccountMailCount, (args, data) =>
            {
                MailAccountCount = args != null && args.Length > 0 ? (int)args[0] : 0;
                MainUIMediator.Instance.OnMailUpdated();
            });
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.MailList, (args, data) => MainUIMediator.Instance.OnMailListUpdate(data));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.AccountMailList, (args, data) => MainUIMediator.Instance.OnMailListUpdate(data));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.MailReceived, (args, data) => MainUIMediator.Instance.OnMailRemoveUpdate(args));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.AccountMailReceived, (args, data) => MainUIMediator.Instance.OnMailRemoveUpdate(args));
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
