using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The server's friend and block lists; beside their client side below, which tells
    /// MainUIMediator.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.FriendList)]
        public abstract void RPC_FromServer_FriendList(string listData);
        [EntityRPC(ID = (byte)PlayerInfoRPC.BlackList)]
        public abstract void RPC_FromServer_BlackList(string listData);
    }
}

namespace OBDATEC.ClientPlugin
{
    public partial class PlayerInfo
    {
        /// <summary>
        /// The server sends the whole list: it replaces MyFriendList (each tab press asks again).
        /// </summary>
        public override void RPC_FromServer_FriendList(string listData)
        {
            MyFriendList.Clear();
            AddFriendData(MyFriendList, listData);
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnFriend();
        }

        public override void RPC_FromServer_BlackList(string listData)
        {
            MyBlcakList.Clear();
            AddFriendData(MyBlcakList, listData);
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnFriend();
        }
    }
}
