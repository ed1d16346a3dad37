using System;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.WB;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The daily quests' (katuyaku) answers on the main player, handed to KatuyakuDataAdapter, which
    /// the daily quest page and its launch button read, and the answers to GM commands.
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// Raised with the server's answer to a GM command (SendRPCSendGMCommand); the GM and
        /// debug windows show it.
        /// </summary>
        public event Action<string> GMCommandFeedback;

        public override void RPC_FromServer_ReceiveGMCommandFeedback(string message)
        {
            if (GMCommandFeedback != null)
            {
                GMCommandFeedback(message);
            }
            // The player's components show it too (PlayerInfoComponent.OnReceiveGMMessage).
            if (_gmMessageEvent != null)
            {
                _gmMessageEvent(message);
            }
        }

        /// <summary>
        /// The mail counts' handlers (PlayerInfo.Mail.cs, which builds with the mail page).
        /// </summary>
        partial void SetMailHandlers();

        private void SetDailyHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.DailyQuestSendCounterValue, OnDailyQuestCounter);
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.DailyQuestGetRewardAck, OnDailyQuestReward);
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.LoginReward, OnLoginReward);
            // The server's clock (ticks), at which the events calendar is read.
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.ServerTime, (args, data) => CalendarComponent.Instance.ServerDateTime = new DateTime(args[0]));
            SetMailHandlers();
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.BaitoAPSpend, OnBaitoAPSpend);
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.ActionPointTick, OnActionPointTick);
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.Learning, OnLearning);
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.BaitoEarning, (args, data) =>
            {
                // The earnings of the part-time job just played: coins, best combo, items.
                if (args != null && args.Length >= 3 && BaitoUIMain.Instance != null)
                {
                    BaitoUIMain.Instance.ShowGameFinishInfo((int)args[0], (int)args[1], (int)args[2]);
                }
            });
        }

        /// <summary>
        /// The answer to SendRPCBaitoStart: AP spent (0: not enough, the job does not start) and AP
        /// left. The job's game, hidden while it waits for this, shows (its opening animation
        /// plays), or closes again.
        /// </summary>
        private void OnBaitoAPSpend(long[] args, string jsonData)
        {
            if (args == null || args.Length < 2)
            {
                return;
            }
            MainUIMediator.Instance.ReceiveUpdateAP((int)args[1]);
            if (BaitoUIMain.Instance == null)
            {
                return;
            }
            if (args[0] > 0)
            {
                BaitoUIMain.Instance.gameObject.SetActive(true);
            }
            else
            {
                BaitoUIMain.Instance.QuitGame();
            }
        }

        /// <summary>
        /// The AP the server holds (at entry and after a spend): the points, and the seconds since the last point
        /// came back. The HUD's top bar counts the next points on from then (APNoticeTime), the
        /// next one due a recovery time ("Aprecover", less the AP mastery's bonus) after it (APRecoverTime).
        /// </summary>
        private void OnActionPointTick(long[] args, string jsonData)
        {
            if (args == null || args.Length < 2)
            {
                return;
            }
            MainUIMediator mediator = MainUIMediator.Instance;
            mediator.ActionPointCounter = 0;
            mediator.APNoticeTime = DateTime.Now.AddSeconds(-args[1]);
            float bonus = BaseData<int, CharacterMastery>.Data.ContainsKey(mediator.APBonusID) ? BaseData<int, CharacterMastery>.Data[mediator.APBonusID].AttributeValue * 0.01f : 0;
            mediator.APRecoverTime = mediator.APNoticeTime.AddSeconds(BaseData<string, Constant>.Data["Aprecover"].Value01 - bonus);
            mediator.ReceiveUpdateAP((int)args[0]);
        }

        /// <summary>
        /// A task's progress: task ID, times done, 1 once its reward is taken, 1 when it has a
        /// unique reward.
        /// </summary>
        private void OnDailyQuestCounter(long[] args, string jsonData)
        {
            if (args == null || args.Length < 4)
            {
                return;
            }
            KatuyakuDataAdapter.Instance.SetRewardStateAndUpdate((int)args[0],
                new KatuyakuDataAdapter.KatuyakuData((int)args[1], args[2] == 1, args[3] == 1));
        }

        /// <summary>
        /// The answer to SendRPCTryGetReward: task ID, 1 when the reward was given.
        /// </summary>
        private void OnDailyQuestReward(long[] args, string jsonData)
        {
            if (args == null || args.Length < 2)
            {
                return;
            }
            KatuyakuDataAdapter.Instance.SetReceiveReward((int)args[0], args[1] == 1);
        }

        /// <summary>
        /// The day's login bonus was given: days taken before today, rounds of 14 days and the
        /// login play; the town shows LoginBounsRoot for it (UIRootUtility, IsFirstTimeLogin).
        /// </summary>
        private void OnLoginReward(long[] args, string jsonData)
        {
            if (args == null || args.Length < 3)
            {
                return;
            }
            MainUIMediator.Instance.IsFirstTimeLogin = true;
            MainUIMediator.Instance.LoginCountNumber = (int)args[0];
            MainUIMediator.Instance.LoginRewardRound = (int)args[1];
            MainUIMediator.Instance.CurrentLoginPlayType = (LoginPlay.LoginPlayType)args[2];
        }
    }
}
