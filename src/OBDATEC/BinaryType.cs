/*
 * Single-bit flag values: None is 0, then first through Sixth double from 1 to 32.
 */
namespace OBDATEC
{
    public enum BinaryType
    {
        None = 0,
        first = 0x01,
        Second = 0x02,
		Third = 0X04,
		Fourth = 0X08,
		Fifth = 0X10,
		Sixth = 0X20
    }
}
