/*
 * Yes is 1 and No is 2; the default 0 has no name.
 */
namespace OBDATEC
{
    public enum ItemUseAtBegPack
    {
		Yes = 0x1,

		No = 0x2
    }
}
