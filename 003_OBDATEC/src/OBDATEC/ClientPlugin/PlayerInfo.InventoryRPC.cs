namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The server's item calls on the player (J06), handed to the item mediators. Each override
    /// needs its declaration on PlayerInfoBase, e.g.
    /// [EntityRPC(ID = (byte)PlayerInfoRPC.ItemAdd)] public abstract void RPC_FromServer_ItemAdd(string containerName, int itemPos, string itemData);
    /// and the same for ItemRemove and EquipSlotUpdate.
    /// </summary>
    public partial class PlayerInfo
    {
        public override void RPC_FromServer_ItemAdd(string containerName, int itemPos, string itemData)
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.ReceiveAddItem(containerName, itemPos, itemData);
        }

        public override void RPC_FromServer_ItemRemove(string containerName, int itemPos)
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.ReceiveRemoveItem(containerName, itemPos);
        }

        public override void RPC_FromServer_EquipSlotUpdate(string equipPos, int itemPos)
        {
            BasePlayerInfoMediator<EquipMediator>.Instance.ReceiveEquipSlotUpdate(equipPos, itemPos);
        }
    }
}
