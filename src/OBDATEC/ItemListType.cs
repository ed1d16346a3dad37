/*
 * Sequential list kinds 0 to 4, not flags: Avatar 3 equals UsableItem|UnUsableItem.
 */
namespace OBDATEC
{
    /// <summary>
    /// アイテム一覧表示に必要なパラメータ
    /// </summary>
    public enum ItemListType
    {
        All = 0,
		UsableItem = 0x1,
		UnUsableItem = 0x2,
		Avatar = 0x3,
		Equip = 0x4
    }
}
