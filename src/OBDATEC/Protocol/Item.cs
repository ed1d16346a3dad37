namespace OBDATEC.Protocol
{
    /// <summary>
    /// A usable item (potion, ticket ...), held in stacks.
    /// </summary>
    public class Item : ItemBase, IStackable
    {
        public int StackNum { get; set; }

        public override ItemType SrcType { get { return ItemType.UsableItem; } }
    }
}
