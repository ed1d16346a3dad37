using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The server's exmemory levels on the player (the level list as a JSON number list) and the
    /// backpack slot now worn at an avatar position.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.ExmemoryLevelUpdate)]
        public abstract void RPC_FromServer_ExmemoryLevelUpdate(string levelList);

        [EntityRPC(ID = (byte)PlayerInfoRPC.AvatarSlotUpdate)]
        public abstract void RPC_FromServer_AvatarSlotUpdate(string equipPos, int itemPos);
    }
}

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The status pages' and the options menu's answers on the player, handed to the hub.
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// Sets the handlers of the awake answers (a fragment's new count under its key, the open
        /// vertices, the open counts by group) and of the GM report's answer (1 kept, 0 not); the
        /// main player's setup calls it.
        /// </summary>
        private void SetStatusHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.AwakeUpgradeData, (args, key) => MainUIMediator.Instance.OnAwakeFragmentUpdate(key, args[0]));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.AwakeLevelData, (args, data) => MainUIMediator.Instance.OnAwakeLevelUpdate((int)args[0]));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.AwakeOpenVertexData, (args, data) =>
            {
                MainUIMediator.Instance.OnAwakeOpenVertexDictUpdate(data);
                MainUIMediator.Instance.OnAwakeUpdate();
            });
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.AwakeGroupOpenListData, (args, data) => MainUIMediator.Instance.OnAwakeLevelGroupOpenVertexCountUpdate(data));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.CustomerServiceReport, (args, data) => MainUIMediator.Instance.OnGMReportFinished(args.Length > 0 ? (int)args[0] : 0));
        }

        public override void RPC_FromServer_AvatarSlotUpdate(string equipPos, int itemPos)
        {
            BasePlayerInfoMediator<AvatarMediator>.Instance.ReceiveAvatarSlotUpdate(equipPos, itemPos);
        }

        public override void RPC_FromServer_ExmemoryLevelUpdate(string levelList)
        {
            MainUIMediator.Instance.PlayerExmemoryLV = global::Protocol.ExmemoryData.Decode(levelList).MemberList;
            MainUIMediator.Instance.OnExmemorySuccess(levelList);
        }
    }
}
