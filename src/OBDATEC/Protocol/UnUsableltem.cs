namespace OBDATEC.Protocol
{
    /// <summary>
    /// A material (not usable), held in stacks.
    /// </summary>
    public class UnUsableltem : ItemBase, IStackable
    {
        public int StackNum { get; set; }

        public override ItemType SrcType { get { return ItemType.UnUsableItem; } }
    }
}
