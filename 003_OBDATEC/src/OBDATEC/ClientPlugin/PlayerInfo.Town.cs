using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The town's answers on the player: the values the post-load sequence waits for.
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// Sets the handler of the value answers; the main player's setup calls it.
        /// </summary>
        private void SetTownHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.PlayerGetValue, OnPlayerGetValue);
        }

        /// <summary>
        /// A value the client asked for (SendRPCGetValue) or a check's result (SendRPCVersionCheck):
        /// the key in the text, the value first in the numbers. UIRootUtility polls AvatarHelper for
        /// them; every value is kept by its key (GetCurPropVal).
        /// </summary>
        private void OnPlayerGetValue(long[] args, string key)
        {
            if (args == null || args.Length == 0)
            {
                return;
            }
            SetCurPropVal(key, args[0]);
            switch (key)
            {
                case "NextGuideQuestID":
                    AvatarHelper.Instance.NextGuideSceneGroupID = (int)args[0];
                    break;
                case "VersionResult":
                    AvatarHelper.Instance.VersionResult = (int)args[0];
                    break;
                case "RaidBossHp":
                    AvatarHelper.Instance.RaidBossHp = (int)args[0];
                    AvatarHelper.Instance.RaidBossHpMax = args.Length > 1 ? (int)args[1] : 0;
                    BasePlayerInfoMediator<MainUIMediator>.Instance.OnRaidBossHPUpdate(AvatarHelper.Instance.RaidBossHp, AvatarHelper.Instance.RaidBossHpMax);
                    break;
            }
        }
    }
}
