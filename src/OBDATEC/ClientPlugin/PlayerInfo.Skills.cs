using System;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The server's slot calls on the player. Kept here, beside their client side below,
    /// so that both join the build together once SkillMediator compiles.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.SkillSlotUpdate)]
        public abstract void RPC_FromServer_SkillSlotUpdate(int slotID, int skillID, DateTime cdFinished);
        [EntityRPC(ID = (byte)PlayerInfoRPC.ItemSlotUpdate)]
        public abstract void RPC_FromServer_ItemSlotUpdate(int slotID, int itemID, int itemPos);
    }
}

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The server's skill answers, handed to SkillMediator: a learned skill (MiscAck SkillLearnAdd,
    /// the skill ID first), a skill or an item set into a slot.
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// Sets the handler of the learned-skill answer; the main player's setup calls it.
        /// </summary>
        private void SetSkillHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.SkillLearnAdd, (args, data) =>
            {
                if (args != null && args.Length > 0)
                {
                    BasePlayerInfoMediator<SkillMediator>.Instance.ReceiveAddUsableSkill((int)args[0]);
                }
            });
        }

        public override void RPC_FromServer_SkillSlotUpdate(int slotID, int skillID, DateTime cdFinished)
        {
            BasePlayerInfoMediator<SkillMediator>.Instance.ReceiveSkillSlotChanged(slotID, skillID, cdFinished);
        }

        public override void RPC_FromServer_ItemSlotUpdate(int slotID, int itemID, int itemPos)
        {
            BasePlayerInfoMediator<SkillMediator>.Instance.ReceiveItemSlotChanged(slotID, itemID, itemPos);
        }
    }
}
