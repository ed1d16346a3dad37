/*
 * Click outcomes for an item: UseItem is 0 and DropItem is 1.
 */
namespace OBDATEC
{
    public enum ClickedType
    {
        UseItem,
        DropItem
    }
}
