/*
 * Routes the server's class and billboard answers, which arrive as MiscAck codes carrying an array
 * of numbers and a text. SetGuildHandlers binds each code to a handler. Most handlers pass the
 * text unchanged to MainUIMediator's update methods. The billboard place and the total RP are kept
 * as fields on the player, and the weekly RP is written into MainUIMediator. The results of
 * creating and applying to a class become system messages. Where the numbers an answer expects are
 * missing, the handlers read 0 or a fallback result code instead of indexing past the array.
 */
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The server's class ("guild") and billboard answers (MiscAck), handed to MainUIMediator,
    /// where the class pages and billboards listen.
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// The player's place on the billboard last asked for (SendRPCCurrentRankForBillboardGet):
        /// rank (0: none), the share of players ahead in percent, and points.
        /// </summary>
        public int BillboardRank;
        /// <summary>
        /// Percent with two decimals, derived by OnCurrentRank from the server's hundredths.
        /// </summary>
        public double BillboardPersent;
        public long BillboardPoint;

        /// <summary>
        /// The RP the player has gathered in all (GuildGetSelfRaidPoint); his RP of the week
        /// (GuildAddRaidPoint) is MainUIMediator.RaidPoint, which the reward pages read.
        /// </summary>
        public int CurrentTotalRP;

        /// <summary>
        /// Sets the handlers of the class answers; the main player's setup calls it.
        /// </summary>
        private void SetGuildHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildDataRetrieveAck, OnGuildData);
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildCreate, OnGuildCreate);
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildApplyAck, OnGuildApply);
            // The list, applier and member texts are passed unparsed; MainUIMediator reads them.
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildAppliableRetrieve, (args, data) => MainUIMediator.Instance.OnGuildListUpdate(data));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildGetApplier, (args, data) => MainUIMediator.Instance.OnGuildApplierListUpdate(data));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildMemberDataUpdate, (args, data) => MainUIMediator.Instance.OnGuildMemberDataUpdate(data));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildMiscDataUpdate, (args, data) => MainUIMediator.Instance.OnGuildMiscDataUpdate());
            // The first number, or 0 when the answer has none, goes to the leave event.
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildLeave, (args, data) => MainUIMediator.Instance.OnGuildLeaveEvent(args.Length > 0 ? (int)args[0] : 0));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildKickDone, (args, data) => MainUIMediator.Instance.OnGuildManagePageListUpdate());
            // The answer's text fills the class name in the kicked message.
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildKicked, (args, data) => MessageManager.Instance.SendMessage(SystemMessageType.KickedIncludeClassName, data));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildGetMsg, (args, data) => MainUIMediator.Instance.OnMessageBoardListUpdate(data));
            // The old and new billboard answers both feed the same list update.
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.BillboardDataGet, (args, data) => MainUIMediator.Instance.OnBillboardListUpdate(data));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.NewBillboardDataGet, (args, data) => MainUIMediator.Instance.OnBillboardListUpdate(data));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.CurrentRankForBillboardGet, OnCurrentRank);
            // Only the total is kept here, for the reward pages to read alongside the weekly RP.
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildGetSelfRaidPoint, (args, data) => CurrentTotalRP = args.Length > 0 ? (int)args[0] : 0);
            // The class's total is not stored on the player; it is handed straight to the page.
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildGetTotalRaidPoint, (args, data) => MainUIMediator.Instance.OnTodayRPUpdate(args.Length > 0 ? (int)args[0] : 0));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GuildAddRaidPoint, (args, data) => MainUIMediator.Instance.RaidPoint = args.Length > 0 ? (int)args[0] : 0);
        }

        /// <summary>
        /// The class's data (Protocol.GuildData's text; empty: no class) replaces the kept one.
        /// </summary>
        private void OnGuildData(long[] args, string data)
        {
            // The new text is set before the two refreshes are called, and those calls take no
            // arguments.
            MainUIMediator.Instance.PlayerGuildData = data;
            MainUIMediator.Instance.OnGuildMiscDataUpdate();
            MainUIMediator.Instance.OnGuildManagePageListUpdate();
        }

        /// <summary>
        /// The numbers are rank, the share ahead in hundredths of a percent, and points.
        /// </summary>
        private void OnCurrentRank(long[] args, string data)
        {
            BillboardRank = args.Length > 0 ? (int)args[0] : 0;
            // Dividing by 100.0 keeps the fraction: a value of 1234 gives 12.34 percent.
            BillboardPersent = args.Length > 1 ? args[1] / 100.0 : 0;
            BillboardPoint = args.Length > 2 ? args[2] : 0;
        }

        private void OnGuildCreate(long[] args, string name)
        {
            // An answer with no numbers is read as NO_PLAYER. That code, and any other code
            // without its own case, falls to the default message asking for a valid name.
            switch (args.Length > 0 ? (global::Protocol.GuildCreateAck)args[0] : global::Protocol.GuildCreateAck.NO_PLAYER)
            {
                case global::Protocol.GuildCreateAck.Success:
                    // The answer's text is the created class's name and fills the success message.
                    MessageManager.Instance.SendMessage(SystemMessageType.ClassCreateSuccessful, name);
                    break;
                case global::Protocol.GuildCreateAck.GUILD_NAME_EXIST:
                    MessageManager.Instance.SendMessage(SystemMessageType.ClassNameExist);
                    break;
                case global::Protocol.GuildCreateAck.HAS_GUILD:
                    MessageManager.Instance.SendMessage(SystemMessageType.NeedLeaveOriginalClass);
                    break;
                case global::Protocol.GuildCreateAck.NO_MONEY:
                    MessageManager.Instance.SendMessage(SystemMessageType.MoneyNotEnough);
                    break;
                default:
                    MessageManager.Instance.SendMessage(SystemMessageType.EnterVaildGuildName);
                    break;
            }
        }

        private void OnGuildApply(long[] args, string name)
        {
            // An answer with no numbers is read as NOT_HAVE_CLASS. Any code without its own case
            // also ends in the default NotHaveTheClass message.
            switch (args.Length > 0 ? (global::Protocol.GuildApplyAck)args[0] : global::Protocol.GuildApplyAck.NOT_HAVE_CLASS)
            {
                // Pending means the application waits for the class to accept it; GetInDirectly
                // means the player joined at once.
                case global::Protocol.GuildApplyAck.Pending:
                    MessageManager.Instance.SendMessage(SystemMessageType.ApplySuccessful);
                    break;
                case global::Protocol.GuildApplyAck.GetInDirectly:
                    // Here the text is the joined class's name, which fills the message.
                    MessageManager.Instance.SendMessage(SystemMessageType.JoinedIncludeClassName, name);
                    break;
                case global::Protocol.GuildApplyAck.CLASS_IS_FULL:
                    MessageManager.Instance.SendMessage(SystemMessageType.TheClassIsFull);
                    break;
                case global::Protocol.GuildApplyAck.CLASS_FORBID_TO_JOIN:
                    MessageManager.Instance.SendMessage(SystemMessageType.TheClassForbidToJoin);
                    break;
                case global::Protocol.GuildApplyAck.TODAY_ALREADY_APPLY:
                    MessageManager.Instance.SendMessage(SystemMessageType.TodayAlreadyApply);
                    break;
                case global::Protocol.GuildApplyAck.APPLIER_IS_EXTREME:
                    MessageManager.Instance.SendMessage(SystemMessageType.ApplierIsExtreme);
                    break;
                default:
                    MessageManager.Instance.SendMessage(SystemMessageType.NotHaveTheClass);
                    break;
            }
        }
    }
}
