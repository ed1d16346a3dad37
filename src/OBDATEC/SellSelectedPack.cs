/*
 * Holds an item picked for selling, together with the chosen count and its position in the
 * container.
 */
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class SellSelectedPack
    {
        public ItemBase SelectedItem;
        public int Count;
        public int ContainerPos;

        public SellSelectedPack(ItemBase inputItem, int count, int pos)
        {
            SelectedItem = inputItem;
            Count = count;
            ContainerPos = pos;
        }
    }
}
