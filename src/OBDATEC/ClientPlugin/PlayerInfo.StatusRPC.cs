using System.Collections.Generic;
using OBDATEC.Common;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The server's system message on the player (e.g. a serial code's result), by its number;
    /// the player's sub-avatar slots (a JSON object: sub-avatar position, then slot, then the
    /// backpack slot worn there, -1 empty, -2 locked).
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.SystemMsg)]
        public abstract void RPC_FromServer_SystemMsg(int msgID);

        [EntityRPC(ID = (byte)PlayerInfoRPC.SubAvatarDataUpdate)]
        public abstract void RPC_FromServer_SubAvatarDataUpdate(string subAvatarData);
    }
}

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// Shows the server's system message in the one-button dialog; keeps the sub-avatar slots the
    /// costume pages read and tells the hub they changed (OnSubAvatarUpdate).
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// Sub-avatar position ("SubAvatarHair", …) to its slots ("SubAvatar0", …) in slot order.
        /// </summary>
        public Dictionary<string, Dictionary<string, SubAvatarUtility.SubAvatarData>> NewSubAvaterData = new Dictionary<string, Dictionary<string, SubAvatarUtility.SubAvatarData>>();

        public override void RPC_FromServer_SystemMsg(int msgID)
        {
            MessageManager.Instance.SendMessage((SystemMessageType)msgID);
        }

        public override void RPC_FromServer_SubAvatarDataUpdate(string subAvatarData)
        {
            foreach (KeyValuePair<string, object> pos in OBDATEC.Protocol.NormalDictCodec.Decode(subAvatarData))
            {
                Dictionary<string, SubAvatarUtility.SubAvatarData> slots = new Dictionary<string, SubAvatarUtility.SubAvatarData>();
                foreach (KeyValuePair<string, object> slot in (Dictionary<string, object>)pos.Value)
                {
                    slots[slot.Key] = new SubAvatarUtility.SubAvatarData { ItemPos = System.Convert.ToInt32(slot.Value) };
                }
                NewSubAvaterData[pos.Key] = slots;
            }
            if (IsMainPlayer)
            {
                ItemDataUtility.CurrentSubAvatarData = NewSubAvaterData;
            }
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnSubAvatarUpdate();
        }
    }
}
